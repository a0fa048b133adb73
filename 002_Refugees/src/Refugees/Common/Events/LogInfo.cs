namespace Refugees.Common.Events
{
    /// <summary>
    /// A short text passed as the key of a highway call, so the call can be told apart in logs.
    /// </summary>
    public class LogInfo
    {
        private string m_text;

        public LogInfo(string text)
        {
            m_text = text;
        }

        public override string ToString()
        {
            return m_text;
        }
    }
}
