/*
 * Holds one language's strings (a name, an id and a key-to-text map) and reads and writes them in
 * a line-based UTF-8 text format. Write emits an lname line, an lid line, then an lkey and lstring
 * line pair for each entry, with the value in quotes. Read walks the same layout with Read2Token,
 * which consumes bytes up to and including a marker and returns the bytes that came before it.
 * Quotes inside values are replaced by a marker on write and restored on read, so they cannot end
 * a value early.
 */
using System;
using UnityEngine;
using System.IO;
using System.Text;
using System.Collections.Generic;

public class LocalizationData
{
    public LocalizationData() { }

    public const string NAME_TOKEN = "lname";
    public const string ID_TOKEN = "lid";
    public const string KEY_TOKEN = "lkey";
    public const string STRING_TOKEN = "lstring";
    public string name = string.Empty;
    public string id = string.Empty;
    public Dictionary<string, string> elements = new Dictionary<string,string>();
	
	/// <summary>
	/// The markers are encoded once, so Write can emit them and Read2Token can compare them as raw
	/// bytes.
	/// </summary>
	private readonly static byte[] name_token_bytes = Encoding.UTF8.GetBytes(NAME_TOKEN);
	private readonly static byte[] id_token_bytes = Encoding.UTF8.GetBytes(ID_TOKEN);
	private readonly static byte[] key_token_bytes = Encoding.UTF8.GetBytes(KEY_TOKEN);
	private readonly static byte[] string_token_bytes = Encoding.UTF8.GetBytes(STRING_TOKEN);
	private readonly static byte[] space_lines_bytes= Encoding.UTF8.GetBytes(" ");
	private readonly static byte[] new_line_bytes = Encoding.UTF8.GetBytes("\r\n");
	private readonly static byte[] quote_bytes = Encoding.UTF8.GetBytes("\"");
	string EncodeString(string input)
	{
		input = input.Replace("\"","/U33/");
		return input;
	}
	
	string DecodeString(string input)
	{
		input = input.Replace("/U33/","\"");
		return input;
	}
	
	public void Write(Stream stream)
    {        
        byte[] _name = Encoding.UTF8.GetBytes(name);
		byte[] _id = Encoding.UTF8.GetBytes(id);

        stream.Write(name_token_bytes, 0, name_token_bytes.Length);
        stream.Write(space_lines_bytes, 0, space_lines_bytes.Length);
        stream.Write(_name, 0, _name.Length);
        stream.Write(new_line_bytes, 0, new_line_bytes.Length);

        stream.Write(id_token_bytes, 0, id_token_bytes.Length);
        stream.Write(space_lines_bytes, 0, space_lines_bytes.Length);
        stream.Write(_id, 0, _id.Length);
        stream.Write(new_line_bytes, 0, new_line_bytes.Length);

        foreach (KeyValuePair<string, string> current in this.elements)
        {			            
            stream.Write(key_token_bytes, 0, key_token_bytes.Length);
            stream.Write(space_lines_bytes, 0, space_lines_bytes.Length);
            byte[] key = Encoding.UTF8.GetBytes(current.Key);
			byte[] value = Encoding.UTF8.GetBytes(EncodeString(current.Value));
            stream.Write(key, 0, key.Length);
            stream.Write(new_line_bytes, 0, new_line_bytes.Length);

            stream.Write(string_token_bytes, 0, string_token_bytes.Length);
            stream.Write(space_lines_bytes, 0, space_lines_bytes.Length);
            stream.Write(quote_bytes, 0, quote_bytes.Length);
            stream.Write(value, 0, value.Length);
            stream.Write(quote_bytes, 0, quote_bytes.Length);
            stream.Write(new_line_bytes, 0, new_line_bytes.Length);
        }
    }
	
	/// <summary>
	/// Reads one byte at a time and checks whether the last token.Length bytes equal the token; on
	/// a match the buffer is cut to the bytes before the token. The return value counts every byte
	/// consumed, including the token. A result equal to token.Length means the token came first,
	/// and 0 means the stream was already at its end.
	/// </summary>
	int Read2Token(Stream stream,out byte[] buffer,byte[] token)
	{
		int packedSize = 0;
		buffer = new byte[0];
		while(stream.Position < stream.Length)
		{
			if(packedSize + 1 >= buffer.Length)
			{
				// The buffer grows by 2 while it is shorter than 3 bytes and by half its length
				// after that, giving 0, 2, 3, 4, 6, 9.
				Array.Resize<byte>(ref buffer,buffer.Length + (buffer.Length < 3 ? 2: (buffer.Length/2)));
			}
			
			stream.Read(buffer,packedSize,1);
			packedSize ++;
			
			if(packedSize - token.Length >= 0)
			{
				bool found = true;
				for(int i = 0;i<token.Length;i++)
				{
					if(buffer[packedSize-token.Length+i] != token[i])
					{
						found = false;
						break;
					}
				}
				
				if(found)
				{
					Array.Resize<byte>(ref buffer,packedSize - token.Length);
					break;
				}
			}
		}
		return packedSize;
	}
    /// <summary>
    /// Stops at the first malformed field, logs the reason and returns false; entries already read
    /// stay in elements.
    /// </summary>
    public bool Read(Stream stream)
    {
		#region String chain
		
		#region lname
		byte[] temp_buffer;
		
		// The header must start at the current position, because any bytes before lname make the
		// count exceed the token length.
		if(Read2Token(stream,out temp_buffer,name_token_bytes) != name_token_bytes.Length)
		{
			Debug.Log("Coudn't find id name token");
			return false;
		}
		
		// Consumes the separator space; this call returns 0 only when the stream is exhausted.
		if(Read2Token(stream,out temp_buffer,space_lines_bytes) == 0)
		{
			Debug.Log("No space after name token");
			return false;
		}
		
		// The bytes read up to the CRLF form the name.
		if(Read2Token(stream,out temp_buffer,new_line_bytes) == 0)
		{
			Debug.Log("Value is empty");
			return false;
		}
		
		name = Encoding.UTF8.GetString (temp_buffer);
		#endregion
		
		#region lid
		
		if(Read2Token(stream,out temp_buffer,id_token_bytes) != id_token_bytes.Length)
		{
			Debug.Log("Coudn't find ID token");
			return false;
		}
		
		if(Read2Token(stream,out temp_buffer,space_lines_bytes) == 0)
		{
			Debug.Log("No space after id token");
			return false;
		}
		
		if(Read2Token(stream,out temp_buffer,new_line_bytes) == 0)
		{
			Debug.Log("ID is empty");
			return false;
		}
		
		id = Encoding.UTF8.GetString(temp_buffer);
		#endregion
		
		#region lkey
		
		// Loops until the stream is exhausted. The CRLF consumed at the end of each entry lets the
		// loop end cleanly when the file ends after a value.
		while( stream.Position < stream.Length )
		{
			
			if(Read2Token(stream,out temp_buffer,key_token_bytes) != key_token_bytes.Length)
			{
				Debug.LogFormat("Coudn't find key token. File pos : '{0}'; Element count : '{1}';  Buffer dump: '{2}'",stream.Position,elements.Count,Encoding.UTF8.GetString(temp_buffer,0,temp_buffer.Length));
				return false;
			}
			
			if(Read2Token(stream,out temp_buffer,space_lines_bytes) == 0)
			{
				Debug.Log("No space after key token");
				return false;
			}
			
			if(Read2Token(stream,out temp_buffer,new_line_bytes) == 0)
			{
				Debug.Log("string key is empty!");
				return false;
			}
			
			string strKey = Encoding.UTF8.GetString(temp_buffer);
			
			
			if(Read2Token(stream,out temp_buffer,string_token_bytes) != string_token_bytes.Length)
			{
				Debug.Log("Coudn't find string token");
				return false;
			}
			
			// The first call skips past the opening quote, and the second collects the value up to
			// the closing quote.
			Read2Token(stream,out temp_buffer,quote_bytes);
			Read2Token(stream,out temp_buffer,quote_bytes);
			
			string value = DecodeString(Encoding.UTF8.GetString(temp_buffer));
			
			// A repeated key keeps the last value read.
			if (!this.elements.ContainsKey(strKey))
			{
				this.elements.Add(strKey, value);
			}
			else
			{
				this.elements[strKey] = value;
			}		
			Read2Token(stream,out temp_buffer,new_line_bytes);
		}
		
		#endregion		

		#endregion
        return true;
    }

}
