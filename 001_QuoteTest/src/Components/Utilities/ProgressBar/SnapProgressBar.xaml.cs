/*
 * Progress bar with a draggable number icon that snaps to whole steps between MinValue and
 * MaxValue. While panning, the icon and the bar preview the step under the drag. On release, the
 * snapped offset becomes a step count, the icon's translation goes back to zero, and CurrentStep
 * is updated, which redraws through UpdateProgress.
 */
using System;
using QuoteTest.Components.Utilities.ProgressBar;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Utilities.ProgressBar
{
	public partial class SnapProgressBar : ContentView
	{
		public int MinValue { get; set; }

		private int currentStep = 5;

		public int CurrentStep
		{
			get => currentStep;
			set
			{
				currentStep = value;
				UpdateProgress();
			}
		}

		public int MaxValue { get; set; } = 10;

		public int IncrementStep { get; set; } = 1;

		public SnapProgressBar()
		{
			InitializeComponent();
			UpdateProgress();
		}

		void UpdateProgress()
		{
			// Fraction of MaxValue, for example step 5 of 10 gives 0.5; it is used both as the
			// icon's layout X and as the bar's progress.
			var progress = (double)CurrentStep / MaxValue;

			AbsoluteLayout.SetLayoutBounds(this.NumberIcon, new Rectangle(progress, 0, Height, 1));

			ProgressBar.Progress = (float)progress;

			NumberIcon.NumberText = CurrentStep.ToString();
		}

		void OnPanUpdated(object sender, PanUpdatedEventArgs e)
		{
			var currTranslationX = NumberIcon.TranslationX;
			var currTranslationY = NumberIcon.TranslationY;
			var updatedTranslationX = e.TotalX + currTranslationX;
			var updatedTranslationY = e.TotalY + currTranslationY;

			// On Android the pan totals are offset by the icon's current translation before they
			// are used.
			if (Device.RuntimePlatform == "Android")
			{
				e = new PanUpdatedEventArgs(e.StatusType, e.GestureId, updatedTranslationX, updatedTranslationY);
			}

			// Splits the width into one slot per value from MinValue to MaxValue inclusive, for
			// example a width of 330 with 0..10 gives 30 per slot.
			var stepWidth = (Width) / (MaxValue + 1 - MinValue);

			switch (e.StatusType)
			{
				case GestureStatus.Running:

					var min = -NumberIcon.X;
					var max = Width - NumberIcon.X - NumberIcon.Width;

					var requestedTranslation = e.TotalX;
					var clampedTranslation = Math.Max(Math.Min(max, requestedTranslation), min);

					// Rounds away from zero: a clamped translation of 35 gives ceil(35/30) = 2
					// slots, so the icon jumps to 60 and previews CurrentStep + 2.
					var visualStepCount = (int)Math.Ceiling(Math.Abs(clampedTranslation) / stepWidth) * Math.Sign(clampedTranslation);

					NumberIcon.TranslationX = visualStepCount * stepWidth;

					var newStep = CurrentStep + visualStepCount;
					newStep = Math.Max(MinValue, Math.Min(newStep, MaxValue));

					NumberIcon.NumberText = newStep.ToString();
					ProgressBar.Progress = (float)newStep / MaxValue;

					break;

				case GestureStatus.Completed:

					// Recomputed from the snapped translation; since that is already a whole
					// number of slots, rounding to the nearest whole only absorbs floating-point error.
					var steps = (int)Math.Round(NumberIcon.TranslationX / stepWidth);

					var newStepCompleted = CurrentStep + steps;

					this.NumberIcon.TranslationX = 0;
					newStepCompleted = Math.Max(MinValue, Math.Min(newStepCompleted, MaxValue));

					if (CurrentStep != newStepCompleted)
					{
						CurrentStep = newStepCompleted;
						UpdateProgress();
					}

					break;
			}
		}
	}
}
