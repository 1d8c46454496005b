/*
 * Shows a modal popup that hosts a flow component and removes itself when that flow reports it is
 * finished. Show pushes a new instance through PopupManager, OnStart then starts FlowComponent,
 * and the finished handler removes that same page. LayoutChildren shrinks the area given to the
 * content so it stays clear of system padding or safe-area insets.
 */
#pragma warning disable RCS1036 // Удалить пустую пустую строку.
				namespace QuoteTest.Components.Popups
{
	using System;
	using System.CodeDom.Compiler;
	using System.Threading.Tasks;
	using Components.Utilities;
	using Rg.Plugins.Popup.Animations;
	using Rg.Plugins.Popup.Enums;
	using Rg.Plugins.Popup.Pages;
	using Xamarin.Essentials;
	using Xamarin.Forms;
	using Xamarin.Forms.PlatformConfiguration;
	using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
	using Xamarin.Forms.Xaml;
	using Components.Ftue.Steps;
	using Components.Login;

	/// <summary>
	/// Popup with registration flow inside.
	/// </summary>
	/// <remarks>
	/// Popup that starts the registration flow and closes when it is finished
	/// </remarks>
	public partial class TestPopup : RPopup
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public TestPopup(byte[] stream)
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Show test popup
		/// </summary>
		public static async Task Show()
		{
			await PopupManager.PushModalAsync(
				new TestPopup(null), true);
		}

		/// <inheritdoc/>
		protected override void LayoutChildren(
			double x,
			double y,
			double width,
			double height)
		{
			Thickness thickness = this.SystemPadding;
			PaddingSide side = this.SystemPaddingSides;

			// Each edge stays zero unless a padding flag or platform rule below sets it.
			double left = 0.0;
			double top = 0.0;
			double right = 0.0;
			double bottom = 0.0;

			if (side.HasFlag(PaddingSide.Left))
			{
				left = thickness.Left;
			}

			if (side.HasFlag(PaddingSide.Right))
			{
				right = thickness.Right;
			}

			if (Device.RuntimePlatform == Device.Android)
			{
				if (side.HasFlag(PaddingSide.Bottom))
				{
					bottom = thickness.Bottom;
				}

				if (side.HasFlag(PaddingSide.Top))
				{
					top = thickness.Top;
				}
			}
			else if (Device.RuntimePlatform == Device.iOS)
			{
				// On iOS, top and bottom come from the safe-area insets whatever the padding flags
				// say; on other platforms besides Android they stay zero.
				Thickness inset = this.On<iOS>().SafeAreaInsets();
				bottom = inset.Bottom;
				top = inset.Top;
			}

			// With y 0, height 800, top 44 and bottom 34, this gives y 44 and height 722.
			height -= top + bottom;
			x += left;
			y += top;
			width -= left + right;
			base.LayoutChildren(x, y, width, height);
		}

		/// <inheritdoc/>
		protected override void OnStart()
		{
			base.OnStart();
			this.FlowComponent.Start();
		}
		
		private async void ftueStepsHolder_OnFinished(object sender, EventArgs e)
		{
			await PopupManager.RemovePageAsync(this, true);
		}
	}
}
#pragma warning restore RCS1036 // Удалить пустую пустую строку.
