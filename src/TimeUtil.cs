/*
 * Static helpers convert between DateTime values, seconds or milliseconds counted from 1970-01-01,
 * and short text for countdowns or elapsed time. Some methods build the epoch as UTC, some with
 * unspecified kind, and some shift it to local time, so results from different methods are not
 * always interchangeable. GetRemainTime reads the clock through GetTimeStamp, and DateStringChange
 * parses its input through StringToDateTimeG. DateStringChange, StringToDateTimeG and
 * StringToDateTime are instance methods and need a TimeUtil object; all other members are static.
 */
using UnityEngine;
using System;
using System.Globalization;

namespace SytaTo
{
    public class TimeUtil
    {
        public static System.DateTime UnixTimeToDateTime(double unixTime)
        {
            // The epoch is marked UTC, so the result has UTC kind and the seconds are added with
            // no time zone shift; fractional seconds are kept.
            var date = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            date = date.AddSeconds(unixTime);
            return date;
        }

        /// <summary>
        /// 로그인 타임 스탬프 
        /// </summary>
        /// <returns></returns>
        public static long LoginTimeStamp()
        {
            DateTime tTime = DateTime.Now;
            // The local time is written as 14 digits, year first, so a larger number is a later
            // moment, for example when two stamps are compared.
            String tString = tTime.ToString("yyyyMMddHHmmss");

            return long.Parse(tString);
        }

        /// <summary>
        /// 유닉스(32bit) 시간을 구한다.
        /// </summary>
        /// <param name="dateTime">시간</param>
        /// <returns></returns>
        private static DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        public static long GetUnixTime(DateTime dateTime)
        {
            // DateTime subtraction ignores Kind, so a local dateTime is measured as if it were
            // UTC; the cast truncates fractional seconds toward zero.
            return (long)(dateTime - UnixEpoch).TotalSeconds;
        }

        /// <summary>
        /// Unix 시간을 DateTime으로 구한다.
        /// </summary>
        /// <param name="unixTime">Unix 시간</param>
        /// <returns>DateTime</returns>
        public static DateTime GetDateTime(double unixTime)
        {
            return UnixEpoch.AddSeconds(unixTime);
        }

        /// <summary>
        /// 현재 밀리 초를 구한다.
        /// </summary>
        /// <returns></returns>
        public static long CurrentMilliSecond()
        {
            // Casting truncates, so 1234.9 ms becomes 1234.
            return (long)(DateTime.UtcNow - UnixEpoch).TotalMilliseconds;
        }

        /// <summary>
        /// 현재의 타임스탬프를 반환합니다.
        /// </summary>
        /// <param name="bflag">true : 초, false : 밀리초</param>
        /// <returns> 초 혹은 밀리초</returns>
        public static long GetTimeStamp(bool bflag = true)
        {
            // Convert.ToInt64 rounds to the nearest whole number instead of truncating, so 1.6
            // seconds gives 2, unlike the casts in CurrentMilliSecond and GetUnixTime.
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            long ret;
            if (bflag)
                ret = Convert.ToInt64(ts.TotalSeconds);
            else
                ret = Convert.ToInt64(ts.TotalMilliseconds);
            return ret;
        }

        // 시간->기준보다 떨어진 시간값
        public static DateTime ConvertIntDateTime(double d)
        {
            DateTime time = DateTime.MinValue;
            // The epoch is shifted into the local zone before seconds are added, so the result is
            // local wall-clock time; the Debug.Log call prints that shifted epoch on every call.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0));
            Debug.Log(startTime);
            time = startTime.AddSeconds(d);
            return time;
        }

        // 기준보다 떨어진 시간값->시간
        public static long DateTimeToUnixTimestamp(DateTime dateTime)
        {
            // The epoch takes the input's Kind, and the subtraction works on raw ticks with no
            // zone conversion.
            var unixTimestamp = new DateTime(1970, 1, 1, 0, 0, 0, dateTime.Kind);
            return Convert.ToInt64((dateTime - unixTimestamp).TotalSeconds);
        }

        public static DateTime UnixTimestampToDateTime(DateTime target, long timestamp)
        {
            var unixTimestamp = new DateTime(1970, 1, 1, 0, 0, 0, target.Kind);
            return unixTimestamp.AddSeconds(timestamp);
        }

        /// <summary>
        /// Uses the same local-shifted epoch as ConvertIntDateTime, so passing that method's result
        /// back here returns the original seconds.
        /// </summary>
        public static double ConvertDateTimeInt(System.DateTime time)
        {
            double intResult = 0;
            System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            intResult = (time - startTime).TotalSeconds;

            return intResult;
        }

        public static string GetSecondString(int second)
        {
            // Hours are not wrapped at 24: 90061 seconds gives "25:01:01".
            return $"{second / 3600:D2}" + ":" + $"{(second % 3600) / 60:D2}" + ":" + $"{second % 60:D2}";
        }

        /// <summary>
        /// 남은 티켓 보충 시간을 구한다.
        /// </summary>
        /// <param name="nextTime">서버에서 티켓 보충시간을 기록하는 값</param>
        /// <param name="lastTime">최근에 획득한 티켓표시 시간</param>
        /// <returns></returns>
        public static long GetRemainTime(long nextTime, long lastTime)
        {
            // Elapsed time is the current UTC seconds minus lastTime, and that is taken off the
            // refill period nextTime. With nextTime 600 and lastTime 200 seconds ago, 400 is
            // returned. Once more time has passed than nextTime, the result stays at zero.
            long current = TimeUtil.GetTimeStamp(true);
            long delta = current - lastTime;
            long remainSec = nextTime - delta;

            if (remainSec <= 0)
                remainSec = 0;

            return remainSec;
        }

        /// <summary>
        /// 남은 시간을 구한다.
        /// </summary>
        /// <param name="nextTime">제한시간 종료를 나타낼 다음 시간이다.</param>
        /// <returns></returns>
        public static string GetLeftTime(long nextTime)
        {
            if(nextTime <= 0)
                return "00:00:00";

			// The value is scaled to milliseconds only to be divided back down. With 3725 seconds
			// this gives 1 hour, 2 minutes and 5 seconds, shown as "01:02:05". Hours are not
			// wrapped at 24.
			long milliseconds = nextTime * 1000;
			int hours = (int)(milliseconds / (1000 * 60 * 60));
			int minutes = (int)(milliseconds / (1000 * 60) % 60);
			int seconds = (int)(milliseconds / 1000) % 60;
			string leftTime  = string.Format("{0:D2}", hours) + ":" + string.Format("{0:D2}", minutes) + ":" + string.Format("{0:D2}", seconds);

			return leftTime;
        }

        public static string GetDueDate(long remain)
        {
			long milliseconds = remain * 1000;
			int hours = (int)(milliseconds / (1000 * 60 * 60));
			int minutes = (int)(milliseconds / (1000 * 60) % 60);
			int seconds = (int)(milliseconds / 1000) % 60;

            // Once the total reaches 24 hours, only whole days are shown: 90000 seconds gives 25
            // hours and "1 days left". Under a day the parts are not zero-padded, so 3725 gives
            // "1:2:5 left".
            int remainDays = hours / 24;
            if (remainDays > 0)
            {
                return string.Format("{0} days left", remainDays);
            }

            return string.Format("{0}:{1}:{2} left", hours, minutes, seconds);
        }

        public static string ConvertDueTimeString(string due, string dateFormat = "yyyy-MM-dd HH:mm:ss")
        {
            string remainTimeString = "00:00:00";
            DateTime dueDateTime;
            // On a parse failure the method returns the "00:00:00" default. A due time already
            // past gives negative components.
            if(DateTime.TryParseExact(due, dateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dueDateTime))
            {
                TimeSpan remainTime = dueDateTime - DateTime.Now;
                
                // Days is whole days, so 23 hours 59 minutes still takes the hours branch.
                if (remainTime.Days > 0)
                {
                    remainTimeString = string.Format("{0} days left", remainTime.Days);
                }
                else
                {
                    remainTimeString = string.Format("{0}:{1}:{2}", remainTime.Hours, remainTime.Minutes, remainTime.Seconds);
                }
            }

            return remainTimeString;
        }

        public static TimeSpan ConvertLeftDueTime(string due, string dateFormat = "yyyy-MM-dd HH:mm:ss")
        {
            DateTime dueDateTime;
            if (DateTime.TryParseExact(due, dateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dueDateTime))
            {
                return dueDateTime - DateTime.Now;
            }

            // An unparsable due string returns a zero TimeSpan, which callers cannot tell apart
            // from a due time that is exactly now.
            return new TimeSpan();
        }

        public string DateStringChange(string Regdate)
        {
            // 현재시간
            DateTime Nowdate = System.DateTime.Now;

            // 서버상 지정해둔 날 – String 형으로 반환 받은것을 이용해서 DateTime 구조체를 만들어준다.
            DateTime CLOSE_DATE = StringToDateTimeG(Regdate);

            // 현재 날짜에서 위에 선언해둔 CLOSE_DATE 를 빼준다. TimeSpan 이라는 구조체에 담는다. TimeSpan 은 2개의 DateTime 을 뺏을때 그 결과값을 반환해주는 구조체이다.
            TimeSpan ts = Nowdate.Subtract(CLOSE_DATE);

            /* TimeSpan 구조체
             
                Days : 경과된 일자
                Hours : 경과된 시간
                Minutes : 경과된 분
                Seconds : 경과된 초
             
            */
            string temp = string.Empty;

            // 경과된 일수 확인
            if (ts.Days > 0)
            {
                // Only the two largest units are shown, and the literal text is joined with no
                // space before "before", for example "2day 3hoursbefore". A Regdate in the future
                // gives negative parts and falls through to "justbefore".
                temp = ts.Days.ToString() + "day " + ts.Hours.ToString() + "hoursbefore";
            }
            else if (ts.Hours > 0)
            {
                temp = ts.Hours.ToString() + "hour " + ts.Minutes.ToString() + "minutebefore";
            }
            else if (ts.Minutes > 0)
            {
                temp = ts.Minutes.ToString() + "minute " + ts.Seconds.ToString() + "secondbefore";
            }
            else
            {
                temp = "justbefore";
            }
            return temp;
        }

        public DateTime StringToDateTimeG(string strDate)
        {

            // The input must have at least three space-separated tokens: a date with "-"
            // separators, a marker, and a time with ":" separators. If a part is missing, indexing
            // throws; if a number is malformed, int.Parse throws.
            string[] strArr = strDate.Split(' ');


            string[] dateArr = strArr[0].Split('-');
            string[] timeArr = strArr[2].Split(':');

            int nYear = int.Parse(dateArr[0]);
            int nMonth = int.Parse(dateArr[1]);
            int nDay = int.Parse(dateArr[2]);
            int nHour = int.Parse(timeArr[0]);
            int nMin = int.Parse(timeArr[1]);
            int nSecond = int.Parse(timeArr[2]);

            // The hour is first folded into 0 to 11, and 12 is added back only when the middle
            // token matches the literal marker. With that marker, 3 or 15 both give 15; without
            // it, 12 gives 0.
            if (nHour >= 12)
            {
                nHour -= 12;
            }

            if (string.Equals(strArr[1], "오후"))
            {
                nHour += 12;
            }

            if (nHour >= 24)
            {
                nHour -= 24;
            }

            return new DateTime(nYear, nMonth, nDay, nHour, nMin, nSecond);
        }

        public DateTime StringToDateTime(string strYYYYMMDD)
        {

            // Expects at least eight leading digits in year, month and day order; characters after
            // them are ignored, and a shorter string makes Substring throw.
            string strYear = strYYYYMMDD.Substring(0, 4);
            string strMonth = strYYYYMMDD.Substring(4, 2);
            string strDay = strYYYYMMDD.Substring(6, 2);

            DateTime myDateTime = DateTime.ParseExact(strDay + "/" + strMonth + "/" + strYear, "dd/MM/yyyy", CultureInfo.InvariantCulture);

            Debug.Log("StringToDateTime " + strYYYYMMDD + "->" + myDateTime.ToString());

            return myDateTime;
        }

        public static string SecToString(int second)
        {
            int time = second;

            // Splits the seconds into days, hours, minutes and seconds, with each step taking its
            // whole units out of the remainder. With 90061 seconds this gives 1 day, 1 hour, 1
            // minute and 1 second.
            int day =  (int)time / (24 * 3600);
            if (day > 0)
            {
                time = time - day * 24 * 3600;
            }

            int hour = (int)time / 3600;
            if (hour > 0)
            {
                time = time - hour * 3600;
            }

            int minute = (int)time / 60;
            if (minute > 0)
            {
                time = time - minute * 60;
            }

            int currentSeconds = time;

            string strTemp = string.Empty;

            // Only the two largest non-zero units are shown, so 90061 gives "1D 1H"; under a
            // minute only seconds appear, for example "45S".
            if (day > 0)
            {
                strTemp = day.ToString() + "D " + hour.ToString() + "H";
            }
            else if (hour > 0)
            {
                strTemp = hour.ToString() + "H " + minute.ToString() + "M";
            }
            else if (minute > 0)
            {
                strTemp = minute.ToString() + "M " + currentSeconds.ToString() + "S";
            }
            else
            {
                strTemp = currentSeconds.ToString() + "S";
            }

            return strTemp;
        }

        public static DateTime JavaToCSharpUTC(long javaLong)
        {
            DateTime Time1970 = new DateTime(1970, 1, 1,0,0,0,DateTimeKind.Utc);
            // javaLong is milliseconds since the epoch; the base is already UTC, so
            // ToUniversalTime leaves the value unchanged.
            return Time1970.AddMilliseconds(javaLong).ToUniversalTime();
        }

        public static long CSharpToJavaUTC(long ticks)
        {
            DateTime Time1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Expects a tick count from a UTC DateTime, such as DateTime.UtcNow.Ticks. It removes
            // the epoch's ticks and divides by 10000 ticks per millisecond, so the result can be
            // passed back to JavaToCSharpUTC.
            return (ticks - Time1970.Ticks) / TimeSpan.TicksPerMillisecond;
        }


    }
}
