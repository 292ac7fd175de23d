/*
 * On Android, clears pending local notifications at start and, on the first ScheduleNotifications
 * call of a session, schedules two with localized texts at fixed delays.
 */
using UnityEngine;

public class PushNotifier : MonoBehaviour
{
	/// <summary>
	/// Not persisted, so scheduling can happen again after each launch.
	/// </summary>
	private bool NotificationsScheduled;
	// Use this for initialization
	void Start()
	{
		if (Application.platform == RuntimePlatform.Android) {
			SA_Singleton<UM_NotificationController>.instance.CancelAllLocalNotifications();
			NotificationsScheduled = false;
		} 
	}
	
	// Update is called once per frame
	void Update()
	{

	}	
	
	public void ScheduleNotifications()
	{
		if (!NotificationsScheduled && Application.platform == RuntimePlatform.Android) {
			SA_Singleton<UM_NotificationController>.instance.ScheduleLocalNotification(SettingsTheme.AppName, SettingsLocale.PushText1, 86400);
			SA_Singleton<UM_NotificationController>.instance.ScheduleLocalNotification(SettingsTheme.AppName, SettingsLocale.PushText2, 604800);
			NotificationsScheduled = true;	
		}
	}	
}
