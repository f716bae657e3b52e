/*
 * Exposes an underlying text response through the interface type, reading status and result from
 * the wrapped object on each access.
 */
namespace Velteto.TestSetControl.NTsil.CmepAdapter
{
    using Velteto.TestSetControl.Interfaces.ITsil;
    using Velteto.NTsil.Cmep;

    internal class CmepResponseAdapter : ICmepResponse
    {
        /// <summary>
        /// 底层响应报文
        /// </summary>
        public CmepResponse Inner { get; }
       
        /// <summary>
        /// 执行结果
        /// </summary>
        public int Status => Inner.Status;

        /// <summary>
        /// 返回的API执行结果
        /// </summary>
        public string Result => Inner.Result;

        /// <summary>
        /// The inner response is stored with no null check, so a null fails only when Status or
        /// Result is read.
        /// </summary>
        public CmepResponseAdapter(CmepResponse inner) => Inner = inner;
    }
}
