// Stand-in of Sharpnado.Presentation.Forms.TaskLoaderNotifier(<T>): the loading task a TaskLoaderView runs.
using System;
using System.Threading.Tasks;

namespace Sharpnado.Presentation.Forms
{
    public class TaskLoaderNotifier
    {
        public TaskLoaderNotifier(Func<Task> loader)
        {
            Loader = async () =>
            {
                await loader();
                return null;
            };
        }

        private protected TaskLoaderNotifier()
        {
        }

        internal Func<Task<object>> Loader { get; private protected set; }
    }

    public class TaskLoaderNotifier<T> : TaskLoaderNotifier
    {
        public TaskLoaderNotifier(Func<Task<T>> loader, bool taskCanBeCancelled = true)
        {
            Loader = async () => await loader();
        }
    }
}
