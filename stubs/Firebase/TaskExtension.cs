// Stand-in for Firebase.Extensions.TaskExtension: continuations on the main thread.
using System;
using System.Threading.Tasks;

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        /// <summary>Runs the continuation on the calling (main) thread: at once when the task is done, else when it is waited for.</summary>
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            task.Wait();
            continuation(task);
            return Task.CompletedTask;
        }

        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation)
        {
            task.Wait();
            continuation(task);
            return Task.CompletedTask;
        }
    }
}
