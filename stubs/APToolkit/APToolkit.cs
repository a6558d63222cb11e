// Stand-in for the ActivePDF Toolkit, a Windows COM server that can't be created here.  It
// has the members of AlnoNo.APToolkit that LanraZo calls, with the interop's signatures, and
// sets the values of the AcroForm text fields of the form templates with PDFsharp.  start.sh puts this
// AlnoNo.dll in the site's bin/ in place of the interop.
namespace AlnoNo
{
	using System.Collections.Generic;
	using System.IO;
	using PdfSharp.Pdf;
	using PdfSharp.Pdf.Advanced;
	using PdfSharp.Pdf.IO;

	public class APToolkit
	{
		private PdfDocument _input;
		private PdfDocument _output;
		private byte[] _image;
		private readonly Dictionary<string, string> _fieldData = new Dictionary<string, string>();

		public virtual int FlattenRemainingFormFields { get; set; }

		public virtual int OpenOutputFile(string FileName)
		{
			_output = new PdfDocument();
			return 0;
		}

		public virtual short OpenInputFile(string InputFileName)
		{
			if (!File.Exists(InputFileName)) return -1;
			_input = PdfReader.Open(InputFileName, PdfDocumentOpenMode.Modify);
			_fieldData.Clear();
			return 0;
		}

		public virtual void SetFormFieldData(string FieldName, string FieldData, short Flags)
		{
			_fieldData[FieldName] = FieldData ?? string.Empty;
		}

		/// <summary>Fills the input's fields and appends its pages (0, 0: all of them) to the output.</summary>
		public virtual int CopyForm(short FirstPage, short LastPage)
		{
			PdfDictionary acroForm = _input.Internals.Catalog.Elements.GetDictionary("/AcroForm");
			foreach (PdfItem item in acroForm.Elements.GetArray("/Fields").Elements)
			{
				PdfDictionary field = (PdfDictionary)((PdfReference)item).Value;
				string value;
				if (_fieldData.TryGetValue(field.Elements.GetString("/T"), out value))
					field.Elements.SetString("/V", value); // viewers draw it, as /NeedAppearances asks
			}
			acroForm.Elements.SetBoolean("/NeedAppearances", true);

			MemoryStream filled = new MemoryStream();
			_input.Save(filled, false);
			PdfDocument imported = PdfReader.Open(filled, PdfDocumentOpenMode.Import);
			int last = LastPage == 0 ? imported.PageCount : LastPage;
			for (int i = (FirstPage == 0 ? 1 : FirstPage); i <= last; i++)
				_output.AddPage(imported.Pages[i - 1]);
			return 1;
		}

		public virtual void CloseInputFile()
		{
			_input = null;
		}

		/// <summary>Gives the output an AcroForm of the text fields of all its pages.</summary>
		public virtual void CloseOutputFile()
		{
			if (_output == null) return;
			PdfArray fields = new PdfArray(_output);
			foreach (PdfPage page in _output.Pages)
			{
				PdfArray annotations = page.Elements.GetArray("/Annots");
				if (annotations == null) continue;
				foreach (PdfItem annotation in annotations.Elements)
					if (annotation is PdfReference reference && ((PdfDictionary)reference.Value).Elements.ContainsKey("/T"))
						fields.Elements.Add(reference);
			}
			PdfDictionary acroForm = new PdfDictionary(_output);
			acroForm.Elements["/Fields"] = fields;
			acroForm.Elements.SetBoolean("/NeedAppearances", true);
			_output.Internals.AddObject(acroForm);
			_output.Internals.Catalog.Elements["/AcroForm"] = acroForm.Reference;

			MemoryStream image = new MemoryStream();
			_output.Save(image, false);
			_image = image.ToArray();
		}

		public virtual object BinaryImage()
		{
			return _image;
		}
	}
}
