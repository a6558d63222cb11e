// Stand-in for Microsoft SQL Server, which can't be had here.  It listens on 127.0.0.1 and
// speaks enough TDS 7.4 (MS-TDS) for LanraZo's own System.Data.SqlClient: PRELOGIN without
// TLS, LOGIN7, SQL batches and RPCs (stored procedures by name, sp_executesql).  Each
// statement is handed to MariaDB through MySqlConnector, logged in with the TDS login's user,
// password and database, so that MariaDB's grants do the access control.
// Usage: SqlServer <listen port> <MariaDB port>
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace LanraZo.Stubs.SqlServer;

public static class Program
{
	public static int MariaDbPort;

	public static void Main(string[] args)
	{
		int port = int.Parse(args[0]);
		MariaDbPort = int.Parse(args[1]);
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			new Thread(() => new TdsSession(client).Run()) { IsBackground = true }.Start();
		}
	}
}

/// <summary>The TYPE_INFO of a column or parameter, and the bytes it was read from.</summary>
public class TypeInfo
{
	public byte Type;
	public int MaxLength;
	public byte Precision, Scale;
	public byte[] Raw;

	public bool IsPlp => MaxLength == 0xFFFF && (Type == 0xE7 || Type == 0xA7 || Type == 0xA5 || Type == 0xEF || Type == 0xAF) || Type == 0xF1;
	public bool IsUnicode => Type == 0xE7 || Type == 0xEF || Type == 0x63 || Type == 0xF1;

	public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

	public static TypeInfo Make(byte type, int maxLength)
	{
		TypeInfo info = new TypeInfo { Type = type, MaxLength = maxLength };
		List<byte> raw = new List<byte> { type };
		if (maxLength == 0xFFFF) raw.AddRange(new byte[] { 0xFF, 0xFF });
		else raw.Add((byte)maxLength);
		if (type == 0xE7) raw.AddRange(Collation);
		info.Raw = raw.ToArray();
		return info;
	}
}

public class TdsSession
{
	private readonly TcpClient _client;
	private readonly NetworkStream _stream;
	private MySqlConnection _connection;
	private string _database;
	private byte _packetID;
	private const int PACKET_SIZE = 4096;
	private static readonly DateTime SqlEpoch = new DateTime(1900, 1, 1);

	public TdsSession(TcpClient client)
	{
		_client = client;
		_stream = client.GetStream();
	}

	public void Run()
	{
		try
		{
			while (true)
			{
				byte type;
				byte[] message = ReadMessage(out type);
				if (message == null) break;
				TokenWriter writer = new TokenWriter();
				switch (type)
				{
					case 0x12: WriteMessage(0x04, PreLoginResponse()); continue;
					case 0x10: if (!Login(message)) return; continue;
					case 0x01: Batch(message, writer); break;
					case 0x03: Rpc(message, writer); break;
					// Attention is acknowledged straight away with a DONE marked as attention.
					// Messages are handled one at a time, so the statement has already run to the
					// end, whereas SQL Server stops the running request.
					case 0x06: writer.Done(0xFD, 0x0020, 0); break;
					// Other messages, including the transaction manager requests SqlClient sends
					// for BeginTransaction, get an error here, unlike SQL Server, which supports
					// them.
					default: writer.Error("Unsupported TDS message " + type); writer.Done(0xFD, 0x0002, 0); break;
				}
				WriteMessage(0x04, writer.ToArray());
			}
		}
		catch (IOException) { }
		catch (Exception e) { Console.Error.WriteLine(e); }
		finally
		{
			_connection?.Dispose();
			_client.Close();
		}
	}

	#region Packets
	private byte[] ReadMessage(out byte type)
	{
		type = 0;
		MemoryStream message = new MemoryStream();
		byte[] header = new byte[8];
		while (true)
		{
			if (!ReadFully(header)) return null;
			type = header[0];
			byte[] data = new byte[((header[2] << 8) | header[3]) - 8];
			if (!ReadFully(data)) return null;
			message.Write(data);
			if ((header[1] & 0x01) != 0) return message.ToArray();
		}
	}

	private bool ReadFully(byte[] buffer)
	{
		int read = 0;
		while (read < buffer.Length)
		{
			int n = _stream.Read(buffer, read, buffer.Length - read);
			if (n == 0) return false;
			read += n;
		}
		return true;
	}

	private void WriteMessage(byte type, byte[] payload)
	{
		int offset = 0;
		do
		{
			int length = Math.Min(PACKET_SIZE - 8, payload.Length - offset);
			bool last = offset + length == payload.Length;
			byte[] packet = new byte[length + 8];
			packet[0] = type;
			packet[1] = (byte)(last ? 0x01 : 0x00);
			packet[2] = (byte)((length + 8) >> 8);
			packet[3] = (byte)(length + 8);
			packet[6] = ++_packetID;
			Array.Copy(payload, offset, packet, 8, length);
			_stream.Write(packet);
			offset += length;
		} while (offset < payload.Length);
	}
	#endregion

	#region PRELOGIN and LOGIN7
	private static byte[] PreLoginResponse()
	{
		// VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, terminator
		byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
		MemoryStream response = new MemoryStream();
		int offset = options.Length * 5 + 1;
		for (int i = 0; i < options.Length; i++)
		{
			response.Write(new byte[] { (byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length });
			offset += options[i].Length;
		}
		response.WriteByte(0xFF);
		foreach (byte[] option in options) response.Write(option);
		return response.ToArray();
	}

	private bool Login(byte[] login)
	{
		string userName = LoginString(login, 40, false);
		string password = LoginString(login, 44, true);
		_database = LoginString(login, 68, false);
		TokenWriter writer = new TokenWriter();
		try
		{
			_connection = new MySqlConnection(new MySqlConnectionStringBuilder
			{
				Server = "127.0.0.1", Port = (uint)Program.MariaDbPort, UserID = userName, Password = password,
				Database = _database, AllowUserVariables = true, Pooling = false, ConvertZeroDateTime = true
			}.ConnectionString);
			_connection.Open();
		}
		catch (MySqlException e)
		{
			// As with SQL Server, a failed login is error 18456, but the credentials are checked
			// by MariaDB and its message is appended.
			writer.Error("Login failed for user '" + userName + "'. " + e.Message, 18456, 14);
			writer.Done(0xFD, 0x0002, 0);
			WriteMessage(0x04, writer.ToArray());
			return false;
		}
		writer.EnvChange(1, Encoding.Unicode.GetBytes(_database), true);
		writer.EnvChange(7, TypeInfo.Collation, false);
		// The packet size is fixed at 4096 whatever LOGIN7 asked for, whereas SQL Server takes the
		// client's requested size.
		writer.EnvChange(4, Encoding.Unicode.GetBytes(PACKET_SIZE.ToString()), true);
		writer.LoginAck();
		writer.Done(0xFD, 0, 0);
		WriteMessage(0x04, writer.ToArray());
		return true;
	}

	private static string LoginString(byte[] login, int position, bool isPassword)
	{
		int offset = BitConverter.ToUInt16(login, position);
		int length = BitConverter.ToUInt16(login, position + 2) * 2;
		byte[] bytes = new byte[length];
		Array.Copy(login, offset, bytes, 0, length);
		if (isPassword)
			for (int i = 0; i < length; i++)
			{
				byte b = (byte)(bytes[i] ^ 0xA5);
				bytes[i] = (byte)((b << 4) | (b >> 4));
			}
		return Encoding.Unicode.GetString(bytes);
	}
	#endregion

	#region SQL batches and RPCs
	private void Batch(byte[] message, TokenWriter writer)
	{
		int position = (int)BitConverter.ToUInt32(message, 0);
		string sql = Encoding.Unicode.GetString(message, position, message.Length - position);
		Execute(TranslateSql(sql), new List<MySqlParameter>(), writer, false);
		writer.Done(0xFD, 0, 0);
	}

	private void Rpc(byte[] message, TokenWriter writer)
	{
		TdsReader reader = new TdsReader(message) { Position = (int)BitConverter.ToUInt32(message, 0) };
		int nameLength = reader.UInt16();
		// Only the procedure ID of sp_executesql is recognised here. Any other ID, such as that of
		// sp_prepare, becomes "?", although SQL Server would run it.
		string procName = nameLength == 0xFFFF ? (reader.UInt16() == 10 ? "sp_executesql" : "?") : reader.Chars(nameLength);
		reader.UInt16();

		List<RpcParameter> parameters = new List<RpcParameter>();
		while (reader.Position < message.Length)
		{
			RpcParameter parameter = new RpcParameter { Name = reader.Chars(reader.Byte()) };
			parameter.IsOutput = (reader.Byte() & 0x01) != 0;
			parameter.TypeInfo = reader.TypeInfo();
			parameter.Value = reader.Value(parameter.TypeInfo);
			parameters.Add(parameter);
		}

		try
		{
			if (procName.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase))
			{
				// The declaration string is skipped, so values go to MariaDB with the types they
				// were sent in, not the declared ones. Output parameters are written back with the
				// values they came in with, unlike SQL Server.
				List<MySqlParameter> sqlParameters = parameters.Skip(2).Select(p => new MySqlParameter(p.Name, p.Value ?? DBNull.Value)).ToList();
				Execute(TranslateSql((string)parameters[0].Value), sqlParameters, writer, true);
			}
			else
				ExecuteProcedure(procName, parameters, writer);
			// The return status is always 0 whatever the procedure does, where SQL Server sends
			// the procedure's RETURN value.
			writer.ReturnStatus(0);
			foreach (RpcParameter parameter in parameters.Where(p => p.IsOutput))
				writer.ReturnValue(parameters.IndexOf(parameter), parameter);
			writer.Done(0xFE, 0, 0);
		}
		catch (MySqlException e)
		{
			writer.Error(e.Message);
			writer.Done(0xFE, 0x0002, 0);
		}
	}

	private void ExecuteProcedure(string procName, List<RpcParameter> parameters, TokenWriter writer)
	{
		string[] parts = procName.Replace("[", "").Replace("]", "").Split('.');
		string database = parts.Length > 2 ? parts[0] : null;
		string name = parts[parts.Length - 1];

		List<MySqlParameter> sqlParameters = new List<MySqlParameter>();
		List<string> arguments = new List<string>();
		StringBuilder before = new StringBuilder();
		List<(RpcParameter Parameter, string Variable)> outputs = new List<(RpcParameter, string)>();
		foreach ((string parameterName, string mode) in GetProcedureParameters(database, name))
		{
			// Parameters are matched to MariaDB's declared ones by name. A declared parameter the
			// client did not send gets NULL, and one that was sent but not declared is dropped,
			// where SQL Server raises an error in each case.
			RpcParameter parameter = parameters.FirstOrDefault(p => string.Equals(p.Name.TrimStart('@'), parameterName, StringComparison.OrdinalIgnoreCase));
			string argument = "@p" + arguments.Count;
			sqlParameters.Add(new MySqlParameter(argument, parameter?.Value ?? DBNull.Value));
			if (mode != "IN")
			{
				string variable = "@_out" + arguments.Count;
				before.Append("SET " + variable + " = " + argument + "; ");
				if (parameter != null && parameter.IsOutput) outputs.Add((parameter, variable));
				argument = variable;
			}
			arguments.Add(argument);
		}

		string call = before + "CALL " + (database == null ? "" : "`" + database + "`.") + "`" + name + "`(" + string.Join(", ", arguments) + ")";
		Execute(call, sqlParameters, writer, true);

		if (outputs.Count == 0) return;
		using MySqlCommand select = new MySqlCommand("SELECT " + string.Join(", ", outputs.Select(o => o.Variable)), _connection);
		using MySqlDataReader reader = select.ExecuteReader();
		reader.Read();
		for (int i = 0; i < outputs.Count; i++)
			outputs[i].Parameter.Value = reader.IsDBNull(i) ? null : reader.GetValue(i);
	}

	private List<(string, string)> GetProcedureParameters(string database, string name)
	{
		using MySqlCommand command = new MySqlCommand(
			"SELECT PARAMETER_NAME, PARAMETER_MODE FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = COALESCE(@database, DATABASE()) " +
			"AND SPECIFIC_NAME = @name AND ROUTINE_TYPE = 'PROCEDURE' AND ORDINAL_POSITION > 0 ORDER BY ORDINAL_POSITION", _connection);
		command.Parameters.AddWithValue("@database", (object)database ?? DBNull.Value);
		command.Parameters.AddWithValue("@name", name);
		List<(string, string)> result = new List<(string, string)>();
		using MySqlDataReader reader = command.ExecuteReader();
		while (reader.Read()) result.Add((reader.GetString(0), reader.GetString(1)));
		return result;
	}

	/// <summary>
	/// Runs the statement and writes each of its result sets; a failure is written as an
	/// ERROR token.
	/// </summary>
	private void Execute(string sql, List<MySqlParameter> parameters, TokenWriter writer, bool inProcedure)
	{
		byte doneToken = inProcedure ? (byte)0xFF : (byte)0xFD;
		try
		{
			using MySqlCommand command = new MySqlCommand(sql, _connection);
			command.Parameters.AddRange(parameters.ToArray());
			using MySqlDataReader reader = command.ExecuteReader();
			do
			{
				if (reader.FieldCount == 0) continue;
				List<object[]> rows = new List<object[]>();
				while (reader.Read())
				{
					object[] row = new object[reader.FieldCount];
					for (int i = 0; i < row.Length; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
					rows.Add(row);
				}
				TypeInfo[] columns = new TypeInfo[reader.FieldCount];
				for (int i = 0; i < columns.Length; i++) columns[i] = ColumnType(reader.GetFieldType(i), rows.Select(r => r[i]));
				writer.ColumnMetadata(columns, Enumerable.Range(0, columns.Length).Select(reader.GetName).ToArray());
				foreach (object[] row in rows) writer.Row(columns, row);
				writer.Done(doneToken, 0x0011, rows.Count);
			} while (reader.NextResult());
			if (!inProcedure && reader.RecordsAffected > 0) writer.Done(doneToken, 0x0011, reader.RecordsAffected);
		}
		catch (MySqlException) when (inProcedure)
		{
			throw;
		}
		catch (MySqlException e)
		{
			writer.Error(e.Message);
		}
	}

	private static TypeInfo ColumnType(Type type, IEnumerable<object> values)
	{
		if (type == typeof(bool)) return TypeInfo.Make(0x68, 1);
		// Integer columns follow their values, not their declaration: a BIGINT column whose values
		// all fit in an int is sent as a 4-byte int, unlike SQL Server, which keeps the declared
		// type.
		if (type == typeof(long) || type == typeof(ulong) || type == typeof(uint))
			return TypeInfo.Make(0x26, values.All(v => v == null || (Convert.ToDecimal(v) <= int.MaxValue && Convert.ToDecimal(v) >= int.MinValue)) ? 4 : 8);
		if (type == typeof(int) || type == typeof(short) || type == typeof(ushort) || type == typeof(byte) || type == typeof(sbyte)) return TypeInfo.Make(0x26, 4);
		// Decimals go out as 8-byte money with four places, so 1.23456 arrives as 1.2346, where
		// SQL Server would send the column's own decimal type.
		if (type == typeof(decimal)) return TypeInfo.Make(0x6E, 8);
		if (type == typeof(double) || type == typeof(float)) return TypeInfo.Make(0x6D, 8);
		if (type == typeof(DateTime)) return TypeInfo.Make(0x6F, 8);
		if (type == typeof(byte[])) return TypeInfo.Make(0xA5, 0xFFFF);
		// All other types, strings included, are sent as nvarchar(max) rather than as the column's
		// declared type.
		return TypeInfo.Make(0xE7, 0xFFFF);
	}

	/// <summary>The T-SQL that the code writes inline, in MariaDB's words.</summary>
	public static string TranslateSql(string sql)
	{
		// Only these rewrites are made, and any other T-SQL reaches MariaDB as written; for
		// example, "SELECT TOP 5 Name FROM dbo.Items" becomes "SELECT Name FROM Items LIMIT 5".
		sql = Regex.Replace(sql, @"\[([^\]]+)\]", "`$1`");
		sql = Regex.Replace(sql, @"\b(\w+)\.dbo\.", "$1.", RegexOptions.IgnoreCase);
		sql = Regex.Replace(sql, @"\bdbo\.", "", RegexOptions.IgnoreCase);
		sql = Regex.Replace(sql, @"\bGETDATE\(\)", "NOW()", RegexOptions.IgnoreCase);
		sql = Regex.Replace(sql, @"('(?:[^']|'')*')\s*\+\s*([\w.]+)\s*\+\s*('(?:[^']|'')*')", "CONCAT($1, $2, $3)");
		sql = Regex.Replace(sql, @"\bLIKE\s+(@\w+)", "REGEXP TSqlLikePattern($1)", RegexOptions.IgnoreCase);
		Match top = Regex.Match(sql, @"^\s*SELECT\s+TOP\s+(\d+)\s", RegexOptions.IgnoreCase);
		if (top.Success) sql = "SELECT " + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
		return sql;
	}
	#endregion
}

public class RpcParameter
{
	public string Name;
	public bool IsOutput;
	public TypeInfo TypeInfo;
	public object Value;
}

/// <summary>Reads the TDS data types of RPC parameters.</summary>
public class TdsReader
{
	private readonly byte[] _data;
	public int Position;

	public TdsReader(byte[] data) { _data = data; }

	public byte Byte() => _data[Position++];
	public int UInt16() { Position += 2; return BitConverter.ToUInt16(_data, Position - 2); }
	public int Int32() { Position += 4; return BitConverter.ToInt32(_data, Position - 4); }
	public byte[] Bytes(int count) { byte[] bytes = new byte[count]; Array.Copy(_data, Position, bytes, 0, count); Position += count; return bytes; }
	public string Chars(int count) => Encoding.Unicode.GetString(Bytes(count * 2));

	public TypeInfo TypeInfo()
	{
		int start = Position;
		TypeInfo info = new TypeInfo { Type = Byte() };
		switch (info.Type)
		{
			case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
				info.MaxLength = Byte(); break;
			case 0x6A: case 0x6C:
				info.MaxLength = Byte(); info.Precision = Byte(); info.Scale = Byte(); break;
			case 0x29: case 0x2A: case 0x2B:
				info.Scale = Byte(); break;
			case 0xA7: case 0xAF: case 0xE7: case 0xEF:
				info.MaxLength = UInt16(); Position += 5; break;
			case 0xA5: case 0xAD:
				info.MaxLength = UInt16(); break;
			case 0x23: case 0x63:
				info.MaxLength = Int32(); Position += 5; break;
			case 0x22:
				info.MaxLength = Int32(); break;
			case 0xF1:
				if (Byte() != 0) { Chars(Byte()); Chars(Byte()); Chars(UInt16()); }
				break;
			case 0x28: break;
			default:
				info.MaxLength = FixedLength(info.Type); break;
		}
		info.Raw = new byte[Position - start];
		Array.Copy(_data, start, info.Raw, 0, info.Raw.Length);
		return info;
	}

	private static int FixedLength(byte type) => type switch
	{
		0x30 => 1, 0x32 => 1, 0x34 => 2, 0x38 => 4, 0x7F => 8, 0x3A => 4, 0x3B => 4, 0x7A => 4, 0x3C => 8, 0x3D => 8, 0x3E => 8,
		_ => throw new NotSupportedException("TDS type " + type)
	};

	public object Value(TypeInfo info)
	{
		byte[] bytes;
		if (info.IsPlp)
		{
			ulong total = BitConverter.ToUInt64(Bytes(8), 0);
			if (total == ulong.MaxValue) return null;
			MemoryStream plp = new MemoryStream();
			for (int chunk = Int32(); chunk != 0; chunk = Int32()) plp.Write(Bytes(chunk));
			bytes = plp.ToArray();
		}
		else if (info.Type == 0xA7 || info.Type == 0xAF || info.Type == 0xE7 || info.Type == 0xEF || info.Type == 0xA5 || info.Type == 0xAD)
		{
			int length = UInt16();
			if (length == 0xFFFF) return null;
			bytes = Bytes(length);
		}
		else if (info.Type == 0x23 || info.Type == 0x63 || info.Type == 0x22)
		{
			int length = Int32();
			if (length == -1) return null;
			bytes = Bytes(length);
		}
		else if (info.Type >= 0x30 && info.Type <= 0x3E || info.Type == 0x7A || info.Type == 0x7F)
			bytes = Bytes(info.MaxLength);
		else
		{
			int length = Byte();
			if (length == 0) return null;
			bytes = Bytes(length);
		}
		return Decode(info, bytes);
	}

	private static object Decode(TypeInfo info, byte[] bytes)
	{
		switch (info.Type)
		{
			case 0xE7: case 0xEF: case 0x63: case 0xF1:
				return Encoding.Unicode.GetString(bytes).TrimStart('\uFEFF');
			case 0xA7: case 0xAF: case 0x23:
				return Encoding.Latin1.GetString(bytes);
			case 0xA5: case 0xAD: case 0x22:
				return bytes;
			case 0x68: case 0x32:
				return bytes[0] != 0;
			case 0x6D: case 0x3B: case 0x3E:
				return bytes.Length == 4 ? BitConverter.ToSingle(bytes, 0) : BitConverter.ToDouble(bytes, 0);
			case 0x6E: case 0x3C: case 0x7A:
				return bytes.Length == 4 ? BitConverter.ToInt32(bytes, 0) / 10000m
					: (((long)BitConverter.ToInt32(bytes, 0) << 32) | BitConverter.ToUInt32(bytes, 4)) / 10000m;
			case 0x6F: case 0x3D: case 0x3A:
				return bytes.Length == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(bytes, 0)).AddMinutes(BitConverter.ToUInt16(bytes, 2))
					: new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(bytes, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(bytes, 4) / 0.3));
			case 0x6A: case 0x6C:
				decimal value = 0;
				for (int i = bytes.Length - 1; i > 0; i--) value = value * 256 + bytes[i];
				for (int i = 0; i < info.Scale; i++) value /= 10;
				return bytes[0] == 1 ? value : -value;
			case 0x24:
				return new Guid(bytes);
			case 0x28:
				return new DateTime(1, 1, 1).AddDays(bytes[0] | bytes[1] << 8 | bytes[2] << 16);
			default:
				return bytes.Length switch { 1 => (int)bytes[0], 2 => (int)BitConverter.ToInt16(bytes, 0), 4 => BitConverter.ToInt32(bytes, 0), _ => BitConverter.ToInt64(bytes, 0) };
		}
	}
}

/// <summary>Writes the tokens of a TDS response.</summary>
public class TokenWriter
{
	private readonly MemoryStream _stream = new MemoryStream();

	public byte[] ToArray() => _stream.ToArray();

	private void Byte(int value) => _stream.WriteByte((byte)value);
	private void UInt16(int value) => _stream.Write(BitConverter.GetBytes((ushort)value));
	private void Int32(int value) => _stream.Write(BitConverter.GetBytes(value));
	private void BVarChar(string value) { Byte(value.Length); _stream.Write(Encoding.Unicode.GetBytes(value)); }

	private void WithLength(byte token, Action<TokenWriter> body)
	{
		TokenWriter inner = new TokenWriter();
		body(inner);
		byte[] bytes = inner.ToArray();
		Byte(token);
		UInt16(bytes.Length);
		_stream.Write(bytes);
	}

	public void EnvChange(int type, byte[] newValue, bool isString)
	{
		WithLength(0xE3, w =>
		{
			w.Byte(type);
			w.Byte(isString ? newValue.Length / 2 : newValue.Length);
			w._stream.Write(newValue);
			w.Byte(0);
		});
	}

	public void LoginAck()
	{
		WithLength(0xAD, w =>
		{
			w.Byte(1);
			w._stream.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
			w.BVarChar("Microsoft SQL Server");
			w._stream.Write(new byte[] { 15, 0, 0x07, 0xD0 });
		});
	}

	/// <summary>
	/// Every statement error gets number 50000 and severity 16 with MariaDB's text, so
	/// SqlException.Number never shows SQL Server's own error numbers.
	/// </summary>
	public void Error(string message, int number = 50000, int severity = 16)
	{
		WithLength(0xAA, w =>
		{
			w.Int32(number);
			w.Byte(1);
			w.Byte(severity);
			w.UInt16(message.Length);
			w._stream.Write(Encoding.Unicode.GetBytes(message));
			w.BVarChar("LanraZo");
			w.BVarChar("");
			w.Int32(1);
		});
	}

	public void Done(byte token, int status, long count)
	{
		Byte(token);
		UInt16(status);
		UInt16(0xC1);
		_stream.Write(BitConverter.GetBytes(count));
	}

	public void ReturnStatus(int value)
	{
		Byte(0x79);
		Int32(value);
	}

	public void ReturnValue(int ordinal, RpcParameter parameter)
	{
		Byte(0xAC);
		UInt16(ordinal);
		BVarChar(parameter.Name);
		Byte(0x01);
		Int32(0);
		UInt16(0);
		_stream.Write(parameter.TypeInfo.Raw);
		Value(parameter.TypeInfo, parameter.Value);
	}

	public void ColumnMetadata(TypeInfo[] columns, string[] names)
	{
		Byte(0x81);
		UInt16(columns.Length);
		for (int i = 0; i < columns.Length; i++)
		{
			Int32(0);
			UInt16(0x0001);
			_stream.Write(columns[i].Raw);
			BVarChar(names[i]);
		}
	}

	public void Row(TypeInfo[] columns, object[] values)
	{
		Byte(0xD1);
		for (int i = 0; i < columns.Length; i++) Value(columns[i], values[i]);
	}

	private void Value(TypeInfo info, object value)
	{
		if (value is byte[] raw && info.Type != 0xA5 && info.Type != 0xAD && info.Type != 0x22) value = Encoding.UTF8.GetString(raw);
		if (info.IsPlp || info.Type == 0x23 || info.Type == 0x63)
		{
			byte[] bytes = value == null ? null : value as byte[] ?? (info.IsUnicode ? Encoding.Unicode : Encoding.Latin1).GetBytes(Convert.ToString(value));
			if (!info.IsPlp)
			{
				Int32(bytes == null ? -1 : bytes.Length);
				if (bytes != null) _stream.Write(bytes);
				return;
			}
			if (bytes == null) { _stream.Write(BitConverter.GetBytes(ulong.MaxValue)); return; }
			_stream.Write(BitConverter.GetBytes((ulong)bytes.Length));
			if (bytes.Length > 0) { Int32(bytes.Length); _stream.Write(bytes); }
			Int32(0);
			return;
		}
		switch (info.Type)
		{
			case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
				if (value == null) { UInt16(0xFFFF); return; }
				byte[] text = value as byte[] ?? (info.IsUnicode ? Encoding.Unicode : Encoding.Latin1).GetBytes(Convert.ToString(value));
				if (text.Length > info.MaxLength) Array.Resize(ref text, info.MaxLength);
				UInt16(text.Length);
				_stream.Write(text);
				return;
		}
		if (value == null) { Byte(0); return; }
		switch (info.Type)
		{
			case 0x68:
				Byte(1); Byte(Convert.ToBoolean(value) ? 1 : 0); return;
			case 0x26:
				Byte(info.MaxLength);
				long number = Convert.ToInt64(value);
				_stream.Write(BitConverter.GetBytes(number), 0, info.MaxLength);
				return;
			case 0x6D:
				Byte(8); _stream.Write(BitConverter.GetBytes(Convert.ToDouble(value))); return;
			case 0x6E:
				long money = (long)Math.Round(Convert.ToDecimal(value) * 10000);
				if (info.MaxLength == 4) { Byte(4); Int32((int)money); return; }
				Byte(8); Int32((int)(money >> 32)); Int32((int)money); return;
			case 0x6F:
				DateTime date = Convert.ToDateTime(value);
				if (info.MaxLength == 4)
				{
					Byte(4); UInt16((date.Date - new DateTime(1900, 1, 1)).Days); UInt16((int)date.TimeOfDay.TotalMinutes); return;
				}
				Byte(8);
				Int32((date.Date - new DateTime(1900, 1, 1)).Days);
				Int32((int)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
				return;
			case 0x6A: case 0x6C:
				decimal scaled = Math.Round(Convert.ToDecimal(value) * (decimal)Math.Pow(10, info.Scale));
				Byte(17); Byte(scaled < 0 ? 0 : 1);
				_stream.Write(BitConverter.GetBytes((long)Math.Abs(scaled)));
				_stream.Write(new byte[8]);
				return;
			default:
				throw new NotSupportedException("TDS type " + info.Type);
		}
	}
}
