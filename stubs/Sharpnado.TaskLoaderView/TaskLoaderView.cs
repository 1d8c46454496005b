// Stand-in of Sharpnado.Presentation.Forms.CustomViews.TaskLoaderView: shows LoadingView while its notifier's task runs, then Child (or EmptyView for an empty result).
using System;
using System.Collections;
using Sharpnado.TaskLoaderView;
using Xamarin.Forms;

namespace Sharpnado.TaskLoaderView
{
    public enum TaskStartMode
    {
        Manual,
        Auto
    }

    public enum TaskLoaderType
    {
        Default,
        Normal,
        Standard,
        Loading,
        ResultAsData
    }
}

namespace Sharpnado.Presentation.Forms.CustomViews
{
    [ContentProperty(nameof(Child))]
    public class TaskLoaderView : ContentView
    {
        private TaskLoaderNotifier _taskLoaderNotifier;
        private View _child;

        /// <summary>
        /// A plain property in this stub, unlike Sharpnado's bindable TaskLoaderNotifier property;
        /// setting it starts the load straight away.
        /// </summary>
        public TaskLoaderNotifier TaskLoaderNotifier
        {
            get => _taskLoaderNotifier;
            set
            {
                _taskLoaderNotifier = value;
                Load(value);
            }
        }

        public TaskStartMode TaskStartMode { get; set; }

        public TaskLoaderType TaskLoaderType { get; set; }

        public View LoadingView { get; set; }

        public View EmptyView { get; set; }

        public View Child
        {
            get => _child;
            set
            {
                _child = value;
                Content = value;
            }
        }

        public string EmptyStateMessage { get; set; }

        private async void Load(TaskLoaderNotifier notifier)
        {
            if (notifier == null || TaskStartMode != TaskStartMode.Auto)
                return;

            Content = LoadingView;
            try
            {
                var result = await notifier.Loader();
                if (notifier == TaskLoaderNotifier)
                    Content = IsEmpty(result) ? EmptyContent() : Child;
            }
            catch (Exception e)
            {
                Content = new Label { Text = e.Message, HorizontalTextAlignment = TextAlignment.Center };
            }
        }

        private static bool IsEmpty(object result)
        {
            return result is ICollection collection && collection.Count == 0;
        }

        private View EmptyContent()
        {
            return EmptyView ?? (EmptyStateMessage != null ? new Label { Text = EmptyStateMessage, HorizontalTextAlignment = TextAlignment.Center } : Child);
        }
    }
}
