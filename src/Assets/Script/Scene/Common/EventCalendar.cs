/*
 * Answers questions about scheduled events by testing the cached rows in DB.mEventData against
 * TimeManager.serverTime. Lookups by id or category and the home-banner list all share one
 * date-window test. The boss helpers convert the same server time to local clock time and format
 * countdowns through one text template.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class EventCalendar : MonoBehaviour
{
	static DateTime UNIX_EPOCH = new DateTime( 1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc );
	public static DateTime GetUnixTimeToDateTime(long unix_time)
	{
		return UNIX_EPOCH.AddSeconds( unix_time ).ToLocalTime();
	}

	public static bool IsEnableEvent(int event_id)
	{
		if (DB.mEventData == null || DB.mEventData.Length <= 0)
		{
			return false;
		}

		// Only the first row with this id is tested; any later duplicates are ignored.
		SystemData.EventData tmp = DB.mEventData.FirstOrDefault(x => x.eventId == event_id);
		if (tmp == null)
		{
			return false;
		}
		return check_date(tmp);
	}

	public static SystemData.EventData GetEventDataByCategory(GameClass.eEventCategory _category, bool is_enable = true)
	{
		if (DB.mEventData == null || DB.mEventData.Length <= 0)
		{
			return null;
		}

		// The first row of the category is taken before any date test, so with is_enable an
		// expired first row gives null even if a later row of that category is live.
		SystemData.EventData tmp = DB.mEventData.FirstOrDefault(x => x.category == _category);

		if( tmp == null )
		{
			return null;
		}

		if( is_enable )
		{
			return check_date( tmp ) ? tmp : null;
		}
		
		return tmp;
	}

	public static SystemData.EventData[] GetHomeBannerEventDatas()
	{
		// Gives null when nothing is loaded, but an empty array when rows exist and none qualify.
		if (DB.mEventData == null || DB.mEventData.Length <= 0)
		{
			return null;
		}

		List<SystemData.EventData> eventdatas = new List<SystemData.EventData>();
		for (int i = 0; i < DB.mEventData.Length; i++)
		{
			if (string.IsNullOrEmpty(DB.mEventData[i].bannerPath))
			{
				continue;
			}

			if (!check_date(DB.mEventData[i]))
			{
				continue;
			}

			eventdatas.Add(DB.mEventData[i]);
		}

		return eventdatas.ToArray();
	}

	private static bool check_date(SystemData.EventData event_data)
	{
		// The start is exclusive and the end inclusive: with startDate 100 and endDate 200, times
		// 101 to 200 pass.
		if(TimeManager.serverTime > event_data.startDate && TimeManager.serverTime <= event_data.endDate )
		{
			return true;
		}
		return false;
	}

	public static bool check_hour( int[] _time_table )
	{
		DateTime date = UNIX_EPOCH.AddSeconds( TimeManager.serverTime ).ToLocalTime();
		return _time_table.Contains( date.Hour );
	}

	public static string GetEventBossEndTime()
	{
		DateTime date = UNIX_EPOCH.AddSeconds( TimeManager.serverTime ).ToLocalTime();
		// At 10:15:20 this passes 45 and 40 to the template.
		int minute = 60 - date.Minute;
		int seconds = 60 - date.Second;

		return string.Format( StaticTextLoader.GetCommonText( "GetBossTime" ), minute, seconds );
	}

	/// <summary>
	/// The next opening time is cached across calls until it passes or the chosen table entry
	/// changes.
	/// </summary>
	private static int m_nextHourIndex = -1;
	private static DateTime m_nextDate = DateTime.MinValue;
	public static string GetEventBossOpenTime( int[] _time_table )
	{
		DateTime date = UNIX_EPOCH.AddSeconds( TimeManager.serverTime ).ToLocalTime();

		int i = 0;
		for( i = 0; i < _time_table.Length; i++ )
		{
			if( _time_table[i] > date.Hour )
			{
				break;
			}
		}
		// When no entry is later than the current hour, this wraps to entry 0, so the table needs
		// at least one entry.
		if( i >= _time_table.Length )
		{
			i = 0;
		}

		if( m_nextHourIndex != i || m_nextDate <= date || m_nextDate.Hour != _time_table[i] )
		{
			m_nextHourIndex = i;
			int addDay = 0;
			// With table {12, 20} at 21:30, the wrap gives tomorrow 12:00, which leaves 14h30m and
			// is shown as hours and minutes.
			if( m_nextHourIndex == 0 && date.Hour >= _time_table[m_nextHourIndex] )
			{
				addDay++;
			}
			m_nextDate = new DateTime( date.Year, date.Month, date.Day, _time_table[m_nextHourIndex], 0, 0 ).AddDays( addDay );
		}

		TimeSpan remainingTime = m_nextDate - date;
		if( remainingTime.Hours > 0 )
		{
			return string.Format( StaticTextLoader.GetCommonText( "GetBossTime" ), remainingTime.Hours, remainingTime.Minutes );
		}

		return string.Format( StaticTextLoader.GetCommonText( "GetBossTime" ), remainingTime.Minutes, remainingTime.Seconds );
	}
}
