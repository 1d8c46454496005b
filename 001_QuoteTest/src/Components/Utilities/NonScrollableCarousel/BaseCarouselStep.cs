/*
 * Base ContentView for one carousel step. It exposes virtual hooks for preparing, showing and
 * hiding, and raises OnNextClicked when a subclass calls Next. Prepare hides the subclass's
 * next-button view and blocks Next until a delay ends and the fade-in starts, then calls
 * PreloadImages. Width requests on the step are copied to its content and to an invisible Grid
 * added to that content.
 */
using Xamarin.Forms;
using System;
using Xamarin.Essentials;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace QuoteTest.Components.Utilities.NonScrollableCarousel
{
	public abstract class BaseCarouselStep : ContentView
	{
		public event EventHandler OnNextClicked;

		public int DelayShowing { get; set; }

		/// <summary>
		/// Milliseconds Prepare waits before fading the next button in; Next raises nothing during
		/// this wait.
		/// </summary>
		public int NextButtonDelayMillis { get; set; } = 1500;

		/// <summary>
		/// Input-transparent Grid added once to a layout content so that content carries the width
		/// request; it stays null when Content is not a Layout&lt;View&gt;.
		/// </summary>
		private View resizer;

		private bool isNextButtonAnimating;

		protected BaseCarouselStep()
		{
		}

		public virtual void Prepare(object context, int stepIndex)
		{
			if (BtnNextView != null)
			{
				BtnNextView.Opacity = 0;
				isNextButtonAnimating = true;
				Task.Delay(NextButtonDelayMillis)
					.ContinueWith(task =>
					{
						BtnNextView.FadeTo(1);
						this.isNextButtonAnimating = false;
					});
			}

			this.PreloadImages(stepIndex);

		}

		public virtual void Show(object bindingContext)
		{

		}

		public virtual void BeforeHide(object bindingContext)
		{

		}

		public virtual void AfterHide(object bindingContext)
		{

		}

		public virtual void PreloadImages(int stepIndex)
		{

		}

		protected abstract View BtnNextView { get; }

		protected virtual void Next()
		{
			if (!this.isNextButtonAnimating)
			{
				OnNextClicked?.Invoke(this, EventArgs.Empty);
			}
		}

		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			if (WidthRequestProperty.PropertyName.Equals(propertyName))
			{
				OnUpdatedWidthRequest();
			}
		}

		void OnUpdatedWidthRequest()
		{
			if (Content != null)
			{
				Content.WidthRequest = this.WidthRequest;
				CreateResizerAndAdd();
				if (resizer != null)
				{
					resizer.WidthRequest = this.WidthRequest;
				}
			}
		}

		void CreateResizerAndAdd()
		{
			if (this.resizer != null)
			{
				return;
			}

			if (Content is Layout<View> contentLayout)
			{
				resizer = new Grid()
				{
					InputTransparent = true,
					WidthRequest = this.WidthRequest
				};
				contentLayout.Children.Add(resizer);
			}
		}

		#region Tracking

		public virtual void TrackOnStarted(System.Collections.Generic.Dictionary<string, object> eventParams)
		{
			// Dictionary.Add throws if eventParams already holds a StepType key.
			eventParams.Add("StepType", GetType().Name);
		}

		public virtual void TrackOnEnded(System.Collections.Generic.Dictionary<string, object> eventParams)
		{
			eventParams.Add("StepType", GetType().Name);
		}
		#endregion

		protected virtual void RemoveNextStep()
		{
			if (Parent is StackLayout stackLayout)
			{
				var index = stackLayout.Children.IndexOf(this);
				// Removes only the sibling directly after this step, and only when one exists; a
				// step that is last, or not in the StackLayout, changes nothing.
				if(index >= 0 && index + 1 < stackLayout.Children.Count)
				{
					stackLayout.Children.RemoveAt(index + 1);
				}
			}
		}
	}
}
