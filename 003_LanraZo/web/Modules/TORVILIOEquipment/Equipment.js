// The scripts of the equipment pages (Site.config names this file for the TORVILIOEquipment module).

// Adds an item picked in SearchEquipmentDialog, or added in EditEquipment as a dialog, to the items
// of a loan or a move: the fields that the page reads back, with the page's own cells ("#" for the ID).
function addEquipmentRow(cells, id, tagNumber, manufacturer, model) {
	var row = document.getElementById('EquipmentItems').insertRow(-1), fields = { EquipmentID: id, Manufacturer: manufacturer, Model: model, TagNumber: tagNumber };
	row.innerHTML = '<td></td>' + cells.replace(/#/g, id) + '<td><label><input type="checkbox" name="Delete' + id + '" /> remove</label></td>';
	row.cells[0].appendChild(document.createTextNode(manufacturer + ' ' + model + ' (' + tagNumber + ')'));
	for (var name in fields) {
		var input = document.createElement('input');
		input.type = 'hidden';
		input.name = name + id;
		input.value = fields[name];
		row.cells[0].appendChild(input);
	}
}

// Fills UserName<n> and DHSUserName<n> of a move's row from its user ID, before the form is sent.
function setUserName(userID) {
	var n = userID.name.substring('UserID'.length), form = userID.form, request = new XMLHttpRequest();
	form['UserName' + n].value = form['DHSUserName' + n].value = '';
	request.open('POST', 'Modules/StaffDirectory/GetUserInformationProcessPage.aspx', false);
	request.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
	request.send('UserID=' + encodeURIComponent(userID.value));
	var user = request.status == 200 && request.responseXML ? request.responseXML.documentElement : null;
	if (user == null) return;
	form['UserName' + n].value = user.getElementsByTagName('firstname')[0].textContent + ' ' + user.getElementsByTagName('lastname')[0].textContent;
	form['DHSUserName' + n].value = user.getElementsByTagName('username')[0].textContent;
}
