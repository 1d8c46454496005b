using System.Threading.Tasks;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Scripts.Models.TutorialStep
{
    /// <summary>
    /// One onboarding step. Start runs the body once while the step is still open on the server and
    /// not already running; Complete reports it done, Dispose stops it.
    /// </summary>
    public abstract class BaseTutorialStep
    {
        public TutorialStepType TutorialStepType { get; }

        public bool IsDisposed { get; private set; }

        public bool IsCompleted => TutorialModel.Instance.IsCompleted(TutorialStepType);

        protected BaseTutorialStep(TutorialStepType tutorialStepType)
        {
            TutorialStepType = tutorialStepType;
        }

        /// <summary>
        /// Safe to call on every layout pass: a running, finished or disposed step is not started
        /// again.
        /// </summary>
        public void Start()
        {
            if (IsDisposed || IsCompleted || TutorialModel.Instance.IsActive(this))
            {
                return;
            }

            TutorialModel.Instance.StartTutorial(this);
            TutorialBodyAsync();
        }

        protected abstract void TutorialBodyAsync();

        protected void Complete()
        {
            TutorialModel.Instance.CompleteTutorialStep(TutorialStepType);
            Dispose();
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;
            TutorialModel.Instance.RemoveFromActive(TutorialStepType);
            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }

        /// <summary>
        /// Checks the condition every frequency milliseconds; the wait also ends when the step is
        /// disposed, so callers check IsDisposed afterwards.
        /// </summary>
        protected Task WaitUntilTrue(TaskUtil.TaskCondition condition, int frequency = 25)
        {
            return TaskUtil.WaitUntilTrue(() => IsDisposed || condition(), frequency);
        }
    }
}
