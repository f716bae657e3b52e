/*
 * Exposes an underlying binary response through the interface type, forwarding status and result
 * bytes from the wrapped object.
 */
namespace Velteto.TestSetControl.NTsil.CmepAdapter
{
    using Velteto.TestSetControl.Interfaces.ITsil;
    using Velteto.NTsil.Cmep;

    internal class CmeppResponseAdapter : ICmeppResponse
    {
        /// <summary>
        /// 底层响应报文
        /// </summary>
        public CmeppResponse Inner { get; }

        /// <summary>
        /// 执行结果
        /// </summary>
        public int Status => Inner.Status;

        /// <summary>
        /// 结果数据
        /// </summary>
        public byte[] ResultData => Inner.Result;

        /// <summary>
        /// Stored as given with no null check, so a null inner response fails on the first read of
        /// Status or ResultData.
        /// </summary>
        public CmeppResponseAdapter(CmeppResponse inner) => Inner = inner;
    }
}
