using UnityEngine;

namespace Refugees.Common.Events
{
    /// <summary>
    /// Clock face: shows the time on text as "hh:mm" and turns the optional hands. Hours run from
    /// 0 to maxHour - 1.
    /// </summary>
    public class UIClock : MonoBehaviour
    {
        public int maxHour = 24;

        public UIText text;
        public RectTransform hourHand;
        public RectTransform minuteHand;

        int m_hour;
        int m_minute;

        public int GetHour()
        {
            return m_hour;
        }

        public int GetMinute()
        {
            return m_minute;
        }

        public int GetMaxHour()
        {
            return maxHour;
        }

        public void SetTime(int hour, int minute)
        {
            m_hour = hour;
            m_minute = minute;

            if (text != null)
                text.text = string.Format("{0:00}:{1:00}", hour, minute);
            // The hour hand makes one turn in 12 hours, the minute hand one turn in an hour.
            if (hourHand != null)
                hourHand.localRotation = Quaternion.Euler(0f, 0f, -((hour % 12) + minute / 60f) * 30f);
            if (minuteHand != null)
                minuteHand.localRotation = Quaternion.Euler(0f, 0f, -minute * 6f);
        }
    }
}
