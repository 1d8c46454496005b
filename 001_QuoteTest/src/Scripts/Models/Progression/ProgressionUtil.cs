/*
 * Decides whether the current user may add principles, add habits or use a feature. It weighs the
 * premium flag from the user model against free-tier limits and premium feature lists from the
 * AppMechanics settings. Premium users pass every check except the habit-count constraints in
 * IsFeatureUnlocked, which are checked before premium. A failed principle check awaits the payment
 * conversion popup, and a failed feature check reports the locked click to the premium helper.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Payments;
using static QuoteTest.Scripts.Payments.GoPremiumReasonsExtensions;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Microsoft.AppCenter.Crashes;

namespace QuoteTest.Scripts.Models.Progression
{
    public class ProgressionUtil
    {
        public static async Task<bool> CanAddPrinciple()
        {
            if (HasFreePrincipleSlot())
            {
                return true;
            }
            
            // The popup is awaited, so the caller gets false only after it closes.
            await PaymentConversionPopup.Show(true, GoPremiumReason.AddPrinciple);
            return false;
        }

        public static bool HasFreePrincipleSlot()
        {
            // The comparison is strict: with a limit of 3, a free user who already has 3
            // principles gets false.
            return UserModel.Instance.FeatureStatus.premium ||
                   PrinciplesModel.Instance.NumberOfAllMyPrinciples < AppMechanics.Instance.principleSettings.MaxPrinciplesForFreeUser;
        }

        /// <summary>
        /// Contains no await, so the task is already complete when it is returned.
        /// </summary>
        public static async Task<bool> CanUseFeature(FeatureId featureId, GoPremiumReason reason)
        {
            if (UserModel.Instance.FeatureStatus.premium)
            {
                return true;
            }
            
            if (!AppMechanics.Instance.featureInfos.PremiumFeatures.Contains(featureId))
            {
                return true;
            }
            
            GoPremiumHelper.ClickedLockedFeature(featureId, reason);
            return false;
        }
        
        public static bool IsFeatureUnlocked(FeatureId featureId)
        {
            return IsFeatureUnlocked(featureId, UserModel.Instance.FeatureStatus.premium);
        }
        
        private static bool IsFeatureUnlocked(FeatureId featureId, bool isPremium)
        {
            var habitConstraints = AppMechanics.Instance.featureInfos.GetHabitConstraintsForFeature(featureId);
            
            var numOfHabits = HabitModel.Instance.NumOfHabits;
            // Premium users are checked here too. When the current habit count is below the
            // required count, the stored highest habit count ever is used instead, so a user who
            // once reached it stays unlocked. For example, with a constraint of 5, 3 habits now
            // and a stored maximum of 6, the result is true.
            if (habitConstraints != null && numOfHabits < habitConstraints.NumOfHabits)
            {
                // The user has not passed the constraint!
                if (!UserPlayerPrefs.HasKey("MaxNumberOfHabitsEverKey"))
                {
                    return false;
                }
                return UserPlayerPrefs.GetInt("MaxNumberOfHabitsEverKey") >=
                       habitConstraints.NumOfHabits;
            }

            if (isPremium)
            {
                return true;
            }
            
            // Free users are only allowed features that are not in the premium list.
            if (!AppMechanics.Instance.featureInfos.PremiumFeatures.Contains(featureId))
            {
                return true;
            }

            return false;
        }

        public static bool CanAddHabit()
        {
            if (UserModel.Instance.FeatureStatus.premium)
            {
                return true;
            }
            
            List<PrincipleWrapper> principles = PrinciplesModel.Instance.GetAllPrinciples();

            int numHabits = 0;
            // The running total stops the loop once it reaches the limit. For example, with a
            // limit of 5 and principles holding 2 and 3 habits, it returns false at the second
            // principle, while an empty principle list returns true.
            for (int i = 0; i < principles.Count; i++)
            {
                PrincipleWrapper principleWrapper = principles[i];
                numHabits += principleWrapper.Habits.Count;
                if (numHabits >= AppMechanics.Instance.habitSettings.MaxHabitsForFreeUser)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
