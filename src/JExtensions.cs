using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

namespace Zensator
{
    public static class JExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        /// <summary>
        /// Text that is not a number gives 0.
        /// </summary>
        public static int ToInt(this string text)
        {
            return int.TryParse(text, out var value) ? value : 0;
        }

        /// <summary>
        /// Logs the fault of a task that nobody awaits.
        /// </summary>
        public static void WrapErrors(this Task task)
        {
            task.ContinueWith(t => JLogger.Write_ERROR(t.Exception.ToString()), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Lets an AsyncOperation (such as UnityWebRequestAsyncOperation) be awaited.
        /// </summary>
        public static TaskAwaiter GetAwaiter(this AsyncOperation operation)
        {
            var done = new TaskCompletionSource<bool>();
            operation.completed += _ => done.TrySetResult(true);
            return ((Task)done.Task).GetAwaiter();
        }
    }
}
