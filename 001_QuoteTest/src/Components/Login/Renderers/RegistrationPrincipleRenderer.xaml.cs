/*
 * Shows one principle with a selected or unselected icon, driven by a RegistrationPrincipleData
 * binding context. Each binding-context change or Refresh call pushes the data's principle into
 * PrincipleComponent and restyles the icon, and taps raise OnClicked with the current data.
 */
using System;
using QuoteTest.Scripts.Models.Principles;
using Xamarin.Forms;

namespace QuoteTest.Components.Login.Renderers
{
	public partial class RegistrationPrincipleRenderer : ContentView, Utilities.IRefreshableRenderer
	{
		public RegistrationPrincipleRenderer()
		{
			InitializeComponent();
		}

		public event EventHandler<RegistrationPrincipleData> OnClicked;

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			Refresh();
		}

		public void UpdateView(RegistrationPrincipleData registrationPrincipleData)
		{
			// A null context, or one of another type (the as cast yields null), leaves the view as
			// last drawn.
			if (registrationPrincipleData == null)
			{
				return;
			}

			// Assigns only when the reference differs, so the child component isn't reset
			// needlessly.
			if (PrincipleComponent.Principle != registrationPrincipleData.PrincipleWrapper)
			{
				PrincipleComponent.Principle = registrationPrincipleData.PrincipleWrapper;
			}

			if (registrationPrincipleData.IsSelected)
			{
				UpdateSelected();
				return;
			}

			UpdateDeslected();
		}

		private void UpdateSelected()
		{
			// A dynamic resource lets the icon colour follow later changes to that resource.
			SelectedIcon.SetDynamicResource(Utilities.Image.IconFontImage.IconColorProperty, "ReflectPrimaryColor");
			SelectedIcon.Opacity = 1.0;
			SelectedIcon.Glyph = "\uF5E0";
		}

		private void UpdateDeslected()
		{
			SelectedIcon.SetDynamicResource(Utilities.Image.IconFontImage.IconColorProperty, "ReflectDarkColor");
			SelectedIcon.Opacity = 0.3;
			SelectedIcon.Glyph = "\uF5E1";
		}

		private void OnTapped(object sender, EventArgs e)
		{
			// Subscribers get null when the binding context is not RegistrationPrincipleData.
			OnClicked?.Invoke(this, BindingContext as RegistrationPrincipleData);
		}

		public void Refresh()
		{
			UpdateView(BindingContext as RegistrationPrincipleData);
		}
	}

	public class RegistrationPrincipleData
	{
		/// <summary>
		/// Plain fields raise no change notice, so after changing IsSelected the view needs Refresh
		/// to redraw.
		/// </summary>
		public PrincipleWrapper PrincipleWrapper;
		public bool IsSelected;
		public bool IsCreatedByUser;

		public RegistrationPrincipleData(PrincipleWrapper principleWrapper, bool isSelected, bool isCreatedByUser)
		{
			PrincipleWrapper = principleWrapper;
			IsSelected = isSelected;
			IsCreatedByUser = isCreatedByUser;
		}
	}
}
