/*
 * Shows one principle in a modal popup with tabs for notes, quotes, stats and habits. The
 * constructor builds the binding context, draws the principle and chooses the starting tab from
 * the note status. The static Show helpers build the popup on the caller's synchronization context
 * and then push it modally with a slide animation. While the popup is visible it subscribes to
 * singleton model events and forwards each one to whichever lazily loaded tab content exists.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuoteTest.Components.Popups.Elements;
using QuoteTest.Components.Popups.Principles.PreviewPopup;
using QuoteTest.Components.Popups.Principles.PreviewPopup.Renderers;
using QuoteTest.Components.Principles;
using QuoteTest.Components.ReflectPrinciplesApp.Popups.Animations;
using QuoteTest.Scripts;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Interfaces.Animations;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
using View = Xamarin.Forms.View;
using AppMechanics = QuoteTest.Scripts.Messages.AppMechanics.AppMechanics;

namespace QuoteTest.Components.Popups.Principles
{
    public partial class PrinciplePreviewPopup
    {
        /// <summary>
        /// The principle being previewed; rendering, the option actions and the level calculation
        /// after a note is added all read it.
        /// </summary>
        private PrincipleWrapper principle;

        public PrinciplePreviewPopup(PrincipleWrapper principle, 
            NoteStatus noteStatus = NoteStatus.Default, 
            PrincipleReflectionWrapper reflectionWrapper = null,
            bool showMoreOptionButton = true)
        {
            InitializeComponent();

            this.principle = principle;

            BtnMoreOptions.IsVisible = showMoreOptionButton;
            // NoteStatus and CurrentReflection travel to the tabs through this binding context;
            // ShowForShareNote supplies the reflection.
            BindingContext = new PreviewBindingContext()
            {
                PrincipleWrapper = principle,
                CurrentReflection = reflectionWrapper,
                NoteStatus = noteStatus
            };
            UpdateView();

            
            // The quotes and stats tabs appear only for the user's own principles.
            QuotesTab.IsVisible = principle.IsMyPrinciple;
            StatsTab.IsVisible = principle.IsMyPrinciple;
            

            // Both the header and the content switcher get the same index so they agree. Notes (1)
            // open for other people's principles and for the note-related statuses, quotes (3) for
            // FocusOnQuote, and overview (0) otherwise. For example, an own principle with
            // ViewNotes opens on tab 1.
            if (!principle.IsMyPrinciple || noteStatus == NoteStatus.ForceAddNote 
                                         || noteStatus == NoteStatus.Highlight
                                         || noteStatus == NoteStatus.ViewNotes)
            {
                Switcher.SelectedIndex = 1;
                TabHost.SelectedIndex = 1;
            }
            else if (noteStatus == NoteStatus.FocusOnQuote)
            {
                Switcher.SelectedIndex = 3;
                TabHost.SelectedIndex = 3;
            }
            else
            {
                Switcher.SelectedIndex = 0;
                TabHost.SelectedIndex = 0;
            }
        }


        public override void OnClose()
        {
            base.OnClose();
            
            // The notes tab exists only if its lazy view has loaded, so the pattern match skips
            // the cleanup when it never loaded.
            if (NotesLazyView.Content is PreviewNotesTab tab)
            {
                tab.RemoveAddForm();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Every handler added here is removed in OnDisappearing, so the singleton models do
            // not keep calling into, or holding a reference to, a popup that is gone.
            PrinciplesModel.Instance.PrincipleEdited += UpdatePrinciple;
            PrinciplesModel.Instance.OnNoteAdded += OnNoteAdded;
            
            UserModel.Instance.FeatureStatsUpdated += FeatureStatsUpdated;
            HabitModel.Instance.OnHabitCreated += OnHabitCreated;
        }
        
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            PrinciplesModel.Instance.PrincipleEdited -= UpdatePrinciple;
            PrinciplesModel.Instance.OnNoteAdded -= OnNoteAdded;
            
            UserModel.Instance.FeatureStatsUpdated -= FeatureStatsUpdated;
            HabitModel.Instance.OnHabitCreated -= OnHabitCreated;
        }

        private void OnHabitCreated(Scripts.Messages.Habits.HabitWrapper habitWrapper)
        {
            // The event is dropped if the habits tab has not been loaded yet.
            if (HabitsLazyView.Content is PreviewHabitsTab tab)
                tab.OnHabitCreated(habitWrapper);
        }
        
        private void FeatureStatsUpdated()
        {
            // Stats refresh only after the stats view has loaded its content.
            if (StatsView.IsLoaded)
            {
                if (StatsView.Content is PreviewStatsTab tab)
                {
                    tab.Refresh();
                }
            }
        }


        private void UpdatePrinciple()
        {
            // This also runs on PrincipleEdited, so the title and the renderer pick up edits; the
            // background image is hidden and the background follows the DefaultBackgroundColor
            // resource.
            PageTitle.TitleText = principle.IsMyPrinciple ? "My Principle" : "Principle";
            
            PrincipleRenderer.Principle = principle;
            PrincipleRenderer.BackgroundImage.IsVisible = false;
            PrincipleRenderer.SetDynamicResource(PrincipleComponent.MainBackgroundColorProperty, "DefaultBackgroundColor");
        }
        private void UpdateView()
        {
            UpdatePrinciple();
        }

        private async void OnSwiped(object sender, EventArgs e)
        {
            await PopupManager.RemovePageAsync(this, true);
        }

        /// <summary>
        /// Both add helpers pass ForceAddNote, so the popup opens on the notes tab.
        /// </summary>
        public static Task ShowForAddReflection(PrincipleWrapper principleWrapper)
        {
            return Show(principleWrapper, MoveAnimationOptions.Right, NoteStatus.ForceAddNote);
        }
        
        public static Task ShowForAddNote(PrincipleWrapper principleWrapper, MoveAnimationOptions moveAnimationOptions)
        {
            return Show(principleWrapper, moveAnimationOptions, NoteStatus.ForceAddNote);
        }

        public static Task ShowForShareNote(PrincipleWrapper principleWrapper, PrincipleReflectionWrapper reflectionWrapper)
        {
            return Show(principleWrapper, MoveAnimationOptions.Right, NoteStatus.ForceAddNote, reflectionWrapper);
        }
        
        public static Task Show(PrincipleWrapper principle, MoveAnimationOptions movePosition = MoveAnimationOptions.Right, 
            NoteStatus noteStatus = NoteStatus.Default, 
            PrincipleReflectionWrapper reflectionWrapper = null,
            bool showMoreOptionsButton = true)
        {
            // The popup is built on the current synchronization context, so Show must be called
            // from a thread that has one. FromCurrentSynchronizationContext throws when none is
            // set.
            var createTask = Task.Factory.StartNew(() => 
                    new PrinciplePreviewPopup(principle, noteStatus, reflectionWrapper, showMoreOptionsButton), 
                CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
            
            // The continuation returns PushModalAsync's task without unwrapping it, so the
            // returned Task completes once the push has been started.
            return createTask.ContinueWith(popup =>
            {
                // The same side is used for entry and exit, so the popup leaves the way it came
                // in.
                createTask.Result.Animation = new MoveAnimation()
                {
                    PositionIn = movePosition,
                    PositionOut = movePosition
                };
                return PopupManager.PushModalAsync(createTask.Result, true);
            });
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Children are laid out at the fixed design width, with the height divided by the
            // scale, and MainHolder is then scaled up to the real size. For example, with scale
            // 1.2 and height 600 the content is laid out 500 tall and scaled back to 600.
            var scale = ViewUtility.CalculateScaleForWidth(width);
            if (Device.RuntimePlatform == Device.iOS)
            {   
                // On iOS the safe area is excluded: y moves down by the top inset and the height
                // loses both insets.
                var inset = this.On<iOS>().SafeAreaInsets();
                y += inset.Top;
                height -= (inset.Bottom + inset.Top);
            }
            
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
            MainHolder.Scale = scale;
        }


        private async void OnMoreOptionsClicked(object sender, EventArgs e)
        {
            await PrinciplePreviewMoreOptionsPopup.Show(principle, OnMoreOptionsSelected); 
        }
        
        private async void OnMoreOptionsSelected(PrinciplePreviewMoreOptionsPopup.PrincipleOptionType optionType)
        {
            switch (optionType)
            {
                case PrinciplePreviewMoreOptionsPopup.PrincipleOptionType.Delete:
                    // The principle is deleted first and then the popup closes, since it would
                    // show a principle that no longer exists.
                    PrinciplesModel.Instance.DeletePrinciple(principle);
                    await PopupManager.RemovePageAsync(this, true);
                    break;
                case PrinciplePreviewMoreOptionsPopup.PrincipleOptionType.Copy:
                    // Copy opens the add flow against the user's full principle list, seeded with
                    // this principle.
                    await AddPrinciplePopup.AddPrincipleWithChoosingList(true,
                        PrinciplesModel.Instance.AllMyPrincipleList, principle);
                    break;
                case PrinciplePreviewMoreOptionsPopup.PrincipleOptionType.Edit:
                    await AddPrinciplePopup.ShowForEdit(principle);
                    break;
                // Any other option shows a not-implemented toast.
                default:
                    await Toast.ShowNotImplemented();
                    break;
            }
        }

        private void TabHost_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only SelectedIndex changes are handled: the content switcher follows the header, and
            // an analytics event records the new index.
            if (Sharpnado.Presentation.Forms.CustomViews.Tabs.TabHostView.SelectedIndexProperty.PropertyName
                .Equals(e.PropertyName))
            {
                Switcher.SelectedIndex = TabHost.SelectedIndex;
                AnalyticsTracker.SendEvent("ChangedPrinciplePreviewPopupTab", "selectedIndex",
                    TabHost.SelectedIndex.ToString());
            }
        }

        private void NotesLazyView_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The lazy view raises this when its content is created; only then can the notes tab
            // be given the AddNoteForm it drives.
            if (ContentPage.ContentProperty.PropertyName.Equals(
                e.PropertyName))
            {
                if (NotesLazyView.Content is PreviewNotesTab tab)
                {
                    tab.SetupAddNoteForm(AddNoteForm);
                }
            }
        }

        private async void OnNoteAdded(PrincipleReflectionWrapper obj)
        {
            // The level before this note is found by removing reflectPrinciplePoints from the
            // experience. For example, with 10 points and 105 experience, the previous value is
            // 95; if a level boundary lies between them the levels differ and this counts as a
            // level-up.
            var currentLevel = principle.CalculateLevel();
            var previousLevel = AppMechanics.Instance.principleSettings.CalculateLevel(principle.Experience -
                                                                                       AppMechanics.Instance
                                                                                           .principleSettings
                                                                                           .reflectPrinciplePoints);
            var isLevelUp = false;
            if (currentLevel != previousLevel)
            {
                // On a level-up the bar fills completely instead of showing progress within the
                // new level.
                PrincipleRenderer.AnimateLevelProgress(1f);
                isLevelUp = true;
            }
            else
            {
                var progress = principle.GetLevelProgress();
                PrincipleRenderer.AnimateLevelProgress(progress);
            }

            // This waits for the progress animation, about 800 ms, before the level text changes,
            // then 400 ms more. Because the method is async void, callers do not wait for this
            // sequence.
            await Task.Delay(800);
            
            if (isLevelUp)
            {
                PrincipleRenderer.UpdateLevelText();
                await Task.Delay(400);
            }
        }
    }
}
