using System;
using UnityEngine;
using Valbezo.Game;

/// <summary>
/// Daily-gift popup: a row of day slots. The first visit of a day moves on to the next slot when
/// the player came the day before, otherwise back to the first slot with a new row of gifts;
/// earlier slots are closed (check or cross). Collecting marks today's slot given and opens the
/// gift popup, which grants the slot's gift.
/// </summary>
public class DailyGiftBFF : AbstractValbezoPopup
{
	[SerializeField] private DailyGiftItem[] _days = new DailyGiftItem[0];
	[SerializeField] private AbstractValbezoPopup _giftPopup;

	private const string kLastDay = "DailyGiftLastDay";
	private const string kDayIndex = "DailyGiftDayIndex";

	private int _todayIndex;

	private static int Today
	{
		get { return (int)(DateTime.Now.Date - new DateTime(2000, 1, 1)).TotalDays; }
	}

	public bool AlreadyCameThatDay()
	{
		int lastDay;
		return UserSettings.Instance.GetStoredValue(EEnvDict.E_ME_ONLY, kLastDay, out lastDay) && lastDay == Today;
	}

	public override void ShowPopup(object[] args)
	{
		if (_days.Length == 0)
			return;

		int lastDay;
		bool cameBefore = UserSettings.Instance.GetStoredValue(EEnvDict.E_ME_ONLY, kLastDay, out lastDay);
		if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_ME_ONLY, kDayIndex, out _todayIndex))
			_todayIndex = 0;

		if (!cameBefore || lastDay != Today)
		{
			_todayIndex = (cameBefore && lastDay == Today - 1) ? _todayIndex + 1 : 0;
			if (_todayIndex >= _days.Length)
				_todayIndex = 0;

			if (_todayIndex == 0)
			{
				foreach (DailyGiftItem day in _days)
					day.InitNewGift();
			}
			for (int i = 0; i < _todayIndex; i++)
				_days[i].UpdatePreviousDay();

			UserSettings.Instance.SetStoredValue(EEnvDict.E_ME_ONLY, kLastDay, Today);
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ME_ONLY, kDayIndex, _todayIndex);
		}

		foreach (DailyGiftItem day in _days)
			day.Init();
	}

	private void OnCollectClick()
	{
		if (_days.Length > 0 && !_days[_todayIndex].AlreadyCameThatDay())
		{
			string slot = _days[_todayIndex].dailyGiftName;
			int gift, airSupport;
			UserSettings.Instance.GetStoredValue(EEnvDict.E_ME_ONLY, slot, out gift);
			UserSettings.Instance.GetStoredValue(EEnvDict.E_ME_ONLY, slot + "AirSupport", out airSupport);
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ME_ONLY, slot + "Given", 1);
			_days[_todayIndex].SetChecked(1);

			if (_giftPopup != null)
				NotificationsManager.AskForPopup(_giftPopup, transform.parent, new object[] { gift, airSupport });
		}
		OnFinish();
	}

	/// <summary>
	/// Back collects too, so the day's gift is not lost.
	/// </summary>
	public override void OnBackActionCalled()
	{
		OnCollectClick();
	}
}
