/*
 * Hands out the two client interfaces and the log-reader interface. Each is backed by a new
 * adapter object that receives the optional delegate for building a custom transport client.
 */
namespace Velteto.TestSetControl.NTsil.CmepAdapter
{
    using System;
    using Velteto.TestSetControl.Interfaces.ITsil;
    using Velteto.NTsil.Core;
    using Velteto.NTsil.Cmep;

    /// <summary>
    /// Every call creates a new adapter, and nothing is cached or shared between the instances
    /// returned. A null delegate, the default, is passed to the adapter unchanged.
    /// </summary>
    public static class CmepFactory
    {
        /// <summary>
        /// 创建一个CmepClient实例
        /// </summary>
        /// <param name="createCustomClient"></param>
        /// <returns></returns>
        public static ICmepClient CreateCmepClient(Func<TransportClient> createCustomClient = null)
            => new CmepClientAdapter(createCustomClient);

        /// <summary>
        /// 创建一个CmeppClient实例
        /// </summary>
        /// <param name="createCustomClient"></param>
        /// <returns></returns>
        public static ICmeppClient CreateCmeppClient(Func<TransportClient> createCustomClient = null)
            => new CmeppClientAdapter(createCustomClient);

        /// <summary>
        /// 创建一个LogReader实例
        /// </summary>
        /// <param name="createCustomClient"></param>
        /// <returns></returns>
        public static ILogReader CreateLogReader(Func<TransportClient> createCustomClient = null)
            => new LogReaderAdapter(createCustomClient);
    }
}
