/*
 * Declares the action categories for local notifications. There is one category, "HabitComplete",
 * with a single "Complete" action, and a static list holds every declared category. ActionInfo
 * turns each action into ActionData for the notification layer.
 */
using QuoteTest.Scripts.Utilities.LocalNotifications;
using System.Collections.Generic;

namespace QuoteTest.Scripts.LocalNotificationScheduler.Categories
{
    public class NotificationActionCategories
    {
        public static string HabitCompleteCategoryId = "HabitComplete";
        /// <summary>
        /// The category id comes from the static HabitCompleteCategoryId string.
        /// </summary>
        public static readonly ActionCategoryInfo HabitCompleteCategory = new ActionCategoryInfo()
        {
            CategoryId = HabitCompleteCategoryId,
            Actions = new List<ActionInfo>()
                      {
                          new ActionInfo()
                          {
                              Type = NotificationActionType.HabitComplete,
                              Name = "Complete"
                          }
                      }
        };

        /// <summary>
        /// Categories declared above appear only if they are added to this list.
        /// </summary>
        public static readonly List<ActionCategoryInfo> Categories = new List<ActionCategoryInfo>()
                                                                     {
                                                                         HabitCompleteCategory
                                                                     };
    }

    public class ActionCategoryInfo
    {
        public string CategoryId;
        public List<ActionInfo> Actions;
    }

    public class ActionInfo
    {
        public NotificationActionType Type;
        public string Name;
        
        
        /// <summary>
        /// The identifier is the enum member's name. For example,
        /// NotificationActionType.HabitComplete becomes "HabitComplete", so renaming an enum member
        /// changes the identifier.
        /// </summary>
        public ActionData ToActionData()
        {
            ActionData data = new ActionData();
            data.Name = Name;
            data.Identifier = Type.ToString();
            return data;
        }
    }
}
