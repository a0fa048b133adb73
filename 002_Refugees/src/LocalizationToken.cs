/*
 * Maps a token name to a handler that LText.Format calls with the text after '=' in a
 * {token=value} group.
 */
using System.Collections.Generic;

public sealed class LocalizationToken
{
    public delegate string GET_VALUE(string value);

    GET_VALUE m_value;
    public LocalizationToken(string token, GET_VALUE value)
    {
        m_value = value;
        // Registers itself on construction; Dictionary.Add throws if the name is already
        // registered.
        LocalizationToken.tokens.Add(token, this);
    }

    public static Dictionary<string, LocalizationToken> tokens = new Dictionary<string, LocalizationToken>();

    public string GetValue(string input)
    {
        return m_value(input);
    }
}
