/*
 * Identifies a test set by its type and serial number with value equality, so ids can serve as
 * dictionary keys and set members.
 */
using System;

namespace Velteto.TestSetControl.Core
{
    
    public class TestSetId : IEquatable<TestSetId>
    {
        public TestSetId(TestSetType testSetType, string serialNumber)
        {
            TestSetType = testSetType;
            // Null becomes empty, so a null and an empty serial number give equal ids with the
            // same hash.
            SerialNumber = serialNumber ?? "";
        }

        public TestSetType TestSetType { get; }

        public string SerialNumber { get; }

        public override string ToString()
        {
            return TestSetType + ":" + SerialNumber;
        }

        public bool Equals(TestSetId other)
        {
            // Compares the pair by value; serial numbers use ordinal, case-sensitive string
            // equality.
            return other != null && (TestSetType, SerialNumber).Equals((other.TestSetType, other.SerialNumber));
        }
        
        public override bool Equals(object obj)
        {
            return Equals(obj as TestSetId);
        }
        
        public override int GetHashCode()
        {
            return (TestSetType, SerialNumber).GetHashCode();
        }
    }
}
