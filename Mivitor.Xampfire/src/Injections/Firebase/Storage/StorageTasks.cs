/*
 * Abstract bases for platform storage transfers. Each task is itself a TaskCompletionSource, so
 * awaiting its Task yields metadata for an upload or a string for a download. Callers control the
 * transfer with Pause, Cancel and Resume.
 */
using System;
using System.Threading.Tasks;

namespace Mivitor.Xampfire.Injections.Firebase.Storage
{
	public abstract class BaseStorageUploadTask : TaskCompletionSource<IStorageMetadata>
	{
		public abstract void Pause();
		public abstract void Cancel();
		public abstract void Resume();

		/// <summary>
		/// One declaration makes all three events use the same handler type, so pause and resume
		/// also deliver progress data.
		/// </summary>
		public abstract event EventHandler<BaseStorageProgressEventArgs> OnProgress, OnPause, OnResume;
	}
	public abstract class BaseStorageDownloadTask : TaskCompletionSource<string>
	{
		public abstract event EventHandler<BaseStorageProgressEventArgs> OnProgress, OnPause, OnResume;

		public abstract void Pause();
		public abstract void Cancel();
		public abstract void Resume();
	}

	public abstract class BaseStorageProgressEventArgs : EventArgs
	{
		public abstract bool Indeterminate { get; }
		public abstract double FractionCompleted { get; }
		public abstract int EstimatedTimeRemaining { get; }
		public abstract string FileOperationKind { get; }
		public abstract int FileCompletedCount { get; }
		public abstract int FileTotalCount { get; }
		public abstract int Throughput { get; }
		public abstract long TotalUnitCount { get; }
	}
}
