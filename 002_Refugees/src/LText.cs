/*
 * Holds a piece of display text plus optional format arguments. The text is either a localization
 * id resolved through LocalizationManager or a literal string. GetText looks up the id or takes
 * the literal, then Format substitutes positional {n} arguments and {token=value} groups supplied
 * by registered LocalizationToken handlers. The text can be saved through XML or a
 * FastSerialization map, writing either the id or the literal, and it converts implicitly to and
 * from string.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System.Collections.Generic;

using FastSerialization;

[Serializable]
public class LText : IFSSerializable,IXmlSerializable
{
    public LText()
    {
        text = string.Empty;
    }

    public LText(string id)
    {
        this.id = id;
        this.text = string.Empty;
        this.localizable = true;
    }

    public LText(string id, params object[] args)
    {
        this.id = id;
        this.args = args;
        this.localizable = true;
        text = string.Empty;
    }

    /// <summary>
    /// Only one of id or text is set; the other stays null in this constructor.
    /// </summary>
    public LText(bool localizable, string str, params object[] args)
    {
        this.localizable = localizable;

        if (localizable)
            id = str;
        else
            text = str;

        this.args = args;
    }

    /// <summary>
    /// Copies id, text and the localizable flag. args are not copied, so the copy formats with no
    /// arguments until SetValues is called. A null source leaves every field at its default.
    /// </summary>
    public LText(LText x)
    {
        if (x != null)
        {
            this.m_localizable = x.m_localizable;
            this.m_id = x.m_id;
            this.m_text = x.m_text;
        }
    }

    [SerializeField]
    string m_id;

    [Refugees.EditorAttributes.EditInEditor]
    public string id { 
		get { return m_id; } 
		set { m_id = value; }
	}

    [SerializeField]
    [TextArea]
    string m_text;
    public string text {
        get{return m_text;}
        set{m_text = value;} 
    }
    object[] args;

    [SerializeField]
    bool m_localizable;
    public bool localizable
    {
        get { return m_localizable; }
        set { m_localizable = value; }
    }

    public void SetValues(params object[] args)
    {
        this.args = args;
    }

    public string GetText()
    {
        return GetTextWithArgs(this.args);
    }

    /// <summary>
    /// A failed lookup returns the bare id without formatting. A translation that is found but
    /// empty falls back to the id, which is still formatted.
    /// </summary>
    public string GetTextWithArgs(params object[] args)
    {
        if (localizable)
        {
            string strText;
            if (!LocalizationManager.GetTextRaw(id, out strText))
                return id;

            if (string.IsNullOrEmpty(strText))
                strText = id;

            return Format(strText, args);
        }
        else
        {
            return Format(text, args);
        }
    }

    /*
     * {0} - format args
     * {token=arg} - replaced by the value of the registered localization token
     * */

    public static string Format(string form, params object[] args)
    {
        //format args
        if (args != null && args.Length > 0)
        {
            // Positional pass: each {i} is replaced by args[i].ToString(), so "{0} of {1}" with
            // (3, 5) gives "3 of 5".
            for (int i = 0; i < args.Length; i++)
            {
                string argName = "{" + i + "}";
                form = form.Replace(argName, args[i].ToString());

            }
        }

        // Token pass: finds each brace group, matching nested braces by counting them, and removes
        // the group. If the inner text is token=value and the token is registered, the handler's
        // result is inserted where the group was. For example, "Hi {who=p1}" becomes "Hi " plus
        // tokens["who"].GetValue("p1").
        if (form != null)
        {
            int i = 0;
            while (i < form.Length)
            {
                char ch = form[i];
				
				if( ch == '{' )
				{					
					int startIndex = i;
					int inStack = 0;

				    for (; i < form.Length;)
				    {
				        ch = form[i];
				        if (ch == '{')
				        {
				            inStack++;
				        }

				        if (ch == '}')
				        {
				            inStack--;
				            if (inStack == 0)
				            {
				                ch = form[i++];
				                break;
				            }
				        }

				        i++;
				    }
					int endIndex = i;
					int size = endIndex - startIndex;
				
					// A group with fewer than two inner characters, such as an unfilled {5}, is
					// left in the text, and scanning continues after it.
					if( size - 2 < 2 )
						continue;
					
					char[] sub = new char[size - 2];    //not including {}
					form.CopyTo(startIndex + 1, sub, 0, size - 2);
					
					form = form.Remove(startIndex, size);
					// Moves i back to startIndex, so text inserted in place of the group is
					// scanned again for further groups.
					i = i - size;
					
					string strSub = new string(sub);
					
					string[] subArray = strSub.Split('=');
					
					// A group without '=' is already removed here and is not replaced. An unknown
					// token or an empty handler result also leaves the group removed with nothing
					// inserted.
					if( subArray.Length < 2 )
						continue;
					
					string strToken = subArray[0];
					string strValue = subArray[1];
					
					if( LocalizationToken.tokens.ContainsKey(strToken) )
					{
						string strInsertion = LocalizationToken.tokens[strToken].GetValue(strValue);
						if (!string.IsNullOrEmpty(strInsertion))
							form = form.Insert(startIndex, strInsertion);
					}
				}
				else
				{
					i++;
				}   
            }   
        }

        return form;
    }

    public override string ToString()
    {
        return GetText();
    }

    #region IXmlSerializable Members
	
	public XmlSchema GetSchema()
	{
		return (null);
	}
	
	public void ReadXml(XmlReader reader)
	{
		while( reader.Read() )
		{
            if (reader.IsElement("m_localizable"))
            {
                reader.Read();
                localizable = bool.Parse(reader.Value);
            }

            if (reader.IsElement("m_id"))
            {
                reader.Read();
                id = reader.Value;
            }

            if (reader.IsElement("m_text"))
            {
                reader.Read();
                m_text = reader.Value;
            }
		}
	}
	
	public void WriteXml(XmlWriter writer)
	{
		// Localizable text with a non-empty id is saved as id and flag only; otherwise only the
		// literal text is written.
		if (localizable && !string.IsNullOrEmpty(id))
		{
            writer.WriteAttributeAsElement("m_localizable", localizable);
			writer.WriteAttributeAsElement("m_id", id);
		}
		else if(text != null)
		{
			writer.WriteAttributeAsElement("m_text", text);
		}
	}

	public static LText Read(XmlReader reader)
	{
		LText element;
		reader.ReadElementFast(out element);
		return (element);
	}

    /// <summary>
    /// Mirrors WriteXml, except that the id is written whenever the text is localizable, even when
    /// the id is empty.
    /// </summary>
    public void OnSerialize(SMAP map)
    {
        if (localizable)
        {
            map.Bools["m_localizable"] = localizable;
            map.Strings["m_id"] = id;
        }
        else
        {
            map.Strings["m_text"] = text;
        }
    }

    public void OnDeserialize(SMAP map)
    {
        m_localizable = map.Bools["m_localizable"];

        if (m_localizable)
            m_id = map.Strings["m_id"];
        else
            m_text = map.Strings["m_text"];
    }

	#endregion

	public static implicit operator string(LText text)
	{
		// A null LText converts to an empty string rather than null.
		if( text == null )
			return string.Empty;
		return text.ToString();
	}

	/// <summary>
	/// A string becomes literal, non-localizable text with no arguments.
	/// </summary>
	public static implicit operator LText(string text)
	{
		return new LText(false,text);
	}
}
