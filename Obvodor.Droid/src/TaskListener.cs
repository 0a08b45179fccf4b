/*
 * Lets a Google Play Services Task be awaited as a .NET Task<T>. The constructor registers the
 * listener on the Play Services task. OnComplete maps success, cancellation and failure onto a
 * TaskCompletionSource, and ListenAsync returns that source's task.
 */
using System.Threading.Tasks;
using Android.Gms.Tasks;
using Java.Lang;
using JavaObject = Android.Runtime.IJavaObject;
using Android.Runtime;
using Object = Java.Lang.Object;

namespace Obvodor.Droid
{
    public class TaskListener<T> : Object, IOnCompleteListener where T : class, JavaObject
    {
        private TaskCompletionSource<T> TaskCompletion;
        public TaskListener(Android.Gms.Tasks.Task task)
        {
            TaskCompletion = new TaskCompletionSource<T>();
            task.AddOnCompleteListener(this);
        }

        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful)
            {
                // A null Java result completes with null; any other result is cast to the Java
                // type T.
                TaskCompletion.SetResult(task.Result?.JavaCast<T>());
            }
            else
            {
                if (task.IsCanceled)
                    TaskCompletion.SetCanceled();
                else
                    TaskCompletion.SetException(task.Exception);
            }
        }

        public Task<T> ListenAsync()
        {
            return TaskCompletion.Task;
        }
    }
}
