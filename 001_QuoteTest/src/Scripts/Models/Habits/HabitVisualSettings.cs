/*
 * Holds three display flags for the habit screens, saved per user in UserPlayerPrefs and announced
 * through SettingsUpdated when they change. A flag with no saved value falls back to a default:
 * the add-habit flag defaults to false, and the other two stay true until the account's age in
 * days reaches HideAddButtonsAfterDays.
 */
using System;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Scripts.Models.Habits
{
	public class HabitVisualSettings
	{
		public static HabitVisualSettings Instance = new HabitVisualSettings();
		
		public Action SettingsUpdated;
		private const string ShowAddHabitKey = "ShowAddHabitKey";
		private const string ShowEmptyPrinciplesKey = "ShowEmptyPrinciplesKey";
		private const string ShowAddPrincipleButtonKey = "ShowAddPrincipleButtonKey";

		/// <summary>
		/// Drops listeners on each login, so they must subscribe again.
		/// </summary>
		public void InitializeWithLoginResponse(LoginResponse loginResponse)
		{
			SettingsUpdated = null;
		}
		
		public bool ShowAddHabit
		{
			get
			{
				if (UserPlayerPrefs.HasKey(ShowAddHabitKey))
				{
					return UserPlayerPrefs.GetObject<bool>(ShowAddHabitKey);
				}

				return false;
			}
			set
			{
				// Compares against the effective value, so setting the current default writes
				// nothing and the flag keeps following the default.
				if (ShowAddHabit != value)
				{
					UserPlayerPrefs.AddObject(ShowAddHabitKey, value);
					SettingsUpdated?.Invoke();
				}
			}
		}

		public bool ShowPrincipleButton
		{
			get
			{
				if (UserPlayerPrefs.HasKey(ShowAddPrincipleButtonKey))
				{
					return UserPlayerPrefs.GetObject<bool>(ShowAddPrincipleButtonKey);
				}
				else
				{
					// Example: registered 10 days ago with a limit of 7 gives false; at 6 days it
					// gives true.
					var totalDays = (TimeUtil.GetTodayMidnight() - LoginModel.Instance.RegistrationDateMidnight).TotalDays;
					if (totalDays >= SettingsModel.Instance.DynamicSettings.HideAddButtonsAfterDays)
					{
						return false;
					}

					return true; 
				}
			}
			set
			{
				if (ShowPrincipleButton != value)
				{
					UserPlayerPrefs.AddObject(ShowAddPrincipleButtonKey, value);
					SettingsUpdated?.Invoke();
				}
			}
		}

		public bool ShowEmptyPrinciple
		{
			get
			{
				if (UserPlayerPrefs.HasKey(ShowEmptyPrinciplesKey))
				{
					return UserPlayerPrefs.GetObject<bool>(ShowEmptyPrinciplesKey);
				}
				else
				{
					var totalDays = (TimeUtil.GetTodayMidnight() - LoginModel.Instance.RegistrationDateMidnight).TotalDays;
					if (totalDays >= SettingsModel.Instance.DynamicSettings.HideAddButtonsAfterDays)
					{
						return false;
					}

					return true;
				}
			}
			set
			{
				if (ShowEmptyPrinciple != value)
				{
					UserPlayerPrefs.AddObject(ShowEmptyPrinciplesKey, value);
					SettingsUpdated?.Invoke();
				}
			}
		}
	}
}
