/*
 * Creates a cancellation source that cancels itself after a timeout and, when given a cancellable
 * token, also cancels when that token does.
 */
namespace Velteto.TestSetControl.NTsil.CmepAdapter
{
    using System.Threading;

    internal static class CancellationHelper
    {
        /// <summary>
        /// 创建CancellationTokenSource，并指定在指定毫秒数之后自动取消
        /// </summary>
        /// <param name="millisecondsTimeout"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static CancellationTokenSource CreateCancellation(int millisecondsTimeout, CancellationToken cancellationToken)
        {
            CancellationTokenSource cts;

            // A token that can never cancel gives nothing to link to, so a standalone source is
            // made instead.
            if (cancellationToken.CanBeCanceled == false)
            {
                cts = new CancellationTokenSource();
            }
            else
            {
                cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            }

            // With -1 no timer starts, and with 0 the source cancels at once.
            cts.CancelAfter(millisecondsTimeout);

            return cts;
        }
    }
}
