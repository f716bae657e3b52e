/*
 * Immutable value holding one message's op code, request id, first parameter and payload, with
 * value equality over those four fields.
 */
using System;
using Velteto.NTsil.Cmep.Foundation;

namespace Velteto.NTsil.Cmep.Engine
{
    internal struct CmeppData: IEquatable<CmeppData>
    {
        public CmeppData(CmeppOPCode opCode, int requestId, int param1, byte[] data)
        {
            this.OPCode = opCode;
            this.RequestId = requestId;
            this.Param1 = param1;
            this.Data = data;
        }
        public CmeppOPCode OPCode { get; }
        public int RequestId { get; }
        public int Param1 { get; }
        public byte[] Data { get; }

        /// <summary>
        /// Data is compared by array reference through the tuple's default comparer. Equal contents
        /// held in separate arrays therefore do not make two instances equal.
        /// </summary>
        public bool Equals(CmeppData other)
            => (this.OPCode, this.RequestId, this.Param1, this.Data).Equals((other.OPCode, other.RequestId, other.Param1, other.Data));
        public override bool Equals(object obj) => obj is CmeppData ? this.Equals((CmeppData)obj) : false;
        public override int GetHashCode()
            => (this.OPCode, this.RequestId, this.Param1, this.Data).GetHashCode();
    }
}
