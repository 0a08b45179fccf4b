/*
 * Turns a Google Play Services task into an awaitable .NET task. The constructor creates a
 * TaskCompletionSource and registers this object as the task's completion listener. OnComplete
 * then settles that source, and ListenAsync hands out its Task for callers to await.
 */
using Android.Gms.Tasks;
using Android.Runtime;
using System.Threading.Tasks;

namespace Mivitor.Xampfire.Android.Utils
{
    public class TaskListener<T> : Java.Lang.Object, IOnCompleteListener where T : class, global::Android.Runtime.IJavaObject
    {
        TaskCompletionSource<T> TaskCompletion;

        public TaskListener(global::Android.Gms.Tasks.Task task)
        {
            TaskCompletion = new TaskCompletionSource<T>();
            task.AddOnCompleteListener(this);
        }

        /// <summary>
        /// The outcome is chosen in this order: success sets the result, cancellation or a failure
        /// with no exception object cancels, and any other failure passes the Java exception on, so
        /// awaiting callers see it thrown.
        /// </summary>
        public void OnComplete(global::Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful)
            {
                var result = task.Result;
                // The result arrives as a Java object, so it is cast to the requested binding
                // type; a null result stays null instead of being cast.
                TaskCompletion.SetResult(result == null ? null : result.JavaCast<T>());
            }
            else if (task.IsCanceled || task.Exception == null)
            {
                TaskCompletion.SetCanceled();
            }
            else
            {
                TaskCompletion.SetException(task.Exception);
            }
        }

        public Task<T> ListenAsync()
        {
            return TaskCompletion.Task;
        }
    }
}
