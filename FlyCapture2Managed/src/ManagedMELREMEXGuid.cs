/*
 * Holds a 128-bit identifier as four public uint fields and gives it value semantics. The copy
 * constructor and op_Assign copy all four fields, and the == operator compares them one by one.
 * Equals and GetHashCode build on the same four values, so identifiers that are equal also hash
 * alike.
 */
using System.Runtime.InteropServices;

namespace FlyCapture2Managed
{
    public class ManagedMELREMEXGuid
    {
        public uint value0;
        public uint value1;
        public uint value2;
        public uint value3;

        public ManagedMELREMEXGuid(ManagedMELREMEXGuid managedGuid)
        {
            this.value0 = managedGuid.value0;
            this.value1 = managedGuid.value1;
            this.value2 = managedGuid.value2;
            this.value3 = managedGuid.value3;
        }
        public ManagedMELREMEXGuid()
        {
        }

        public ManagedMELREMEXGuid op_Assign(ManagedMELREMEXGuid managedGuid)
        {          
            // Casting to object makes this a reference check instead of a call to the overloaded
            // ==, so assigning an instance to itself returns early.
            if ( ((object)managedGuid) == this)
            {
                return this;
            }
            else
            {
                this.value0 = managedGuid.value0;
                this.value1 = managedGuid.value1;
                this.value2 = managedGuid.value2;
                this.value3 = managedGuid.value3;
                return this;
            }            
        }

        /// <summary>
        /// Two instances are equal only when all four fields match, whether or not they are the
        /// same object.
        /// </summary>
        [return: MarshalAs( UnmanagedType.U1 )]
        public static bool operator ==(ManagedMELREMEXGuid left, ManagedMELREMEXGuid right)
        {
            if( 
                (left.value0 == right.value0) &&
                (left.value1 == right.value1) &&
                (left.value2 == right.value2) &&
                (left.value3 == right.value3)
              )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        [return: MarshalAs( UnmanagedType.U1 )]
        public static bool operator !=(ManagedMELREMEXGuid left, ManagedMELREMEXGuid right)
        {
            return !(left == right);
        }

        [return: MarshalAs( UnmanagedType.U1 )]
        public override bool Equals(object obj)
        {
            // The GetType comparison means an instance of a derived type never equals a base
            // instance, even when the fields match.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            ManagedMELREMEXGuid managedGuid = obj as ManagedMELREMEXGuid;

            return this == managedGuid;
        }

        public override int GetHashCode()
        {
            // XORs the four fields; for example, 1, 2, 3, 0 gives 1^2=3, then 3^3=0, then 0^0=0,
            // so the hash is 0, and values that are equal by == always share a hash.
            return (int)(value0 ^ value1 ^ value2 ^ value3);
        }

    }
}
