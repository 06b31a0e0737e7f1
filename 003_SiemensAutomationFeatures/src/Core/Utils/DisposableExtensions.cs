using System;

namespace Siemens.Automation.Features.Core.Utils
{
	internal static class DisposableExtensions
	{
		/// <summary>
		/// Calls the function with the object and disposes the object afterwards, also when the
		/// function throws.
		/// </summary>
		public static TResult Use<T, TResult>(this T disposable, Func<T, TResult> func) where T : IDisposable
		{
			using (disposable)
			{
				return func(disposable);
			}
		}
	}
}
