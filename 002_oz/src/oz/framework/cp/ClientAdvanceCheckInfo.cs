/*
 * Keeps per-client check state keyed by a client ID. It holds three counters, for MAC addresses,
 * IP addresses and disk serials, and four flags saying whether all client info, all MAC addresses,
 * all IP addresses or all disk serials need checking. Counters start at 0 and flags at false until
 * callers set them through the internal properties. Equality and hashing use only the ID, so
 * instances with the same ID count as one key in a hash-based collection, whatever their counters
 * or flags hold.
 */
using System.Diagnostics.CodeAnalysis;

namespace oz.framework.cp
{
    class ClientAdvanceCheckInfo
    {
        int clientID_ = 0;
        int macAddressCount_ = 0;
        int ipAddressCount_ = 0;
        int hddSerialCount_ = 0;

        bool checkedALLClientInfo_NeedToCheck_ = false;
        bool checkedALLMacAddress_NeedToCheck_ = false;
        bool checkedAllIPAddress_NeedToCheck_ = false;
        bool checkedALLHDDSerial_NeedToCheck_ = false;

        public ClientAdvanceCheckInfo(int clientID)
        {
            // Only the constructor sets the ID and no property writes it, so the hash code stays
            // stable while an instance is stored in a hash-based collection.
            this.clientID_ = clientID;            
        }

        internal int MacAddressCount
        {
            set { macAddressCount_ = value; }
            get { return macAddressCount_; }
        }

        internal int IPAddressCount
        {
            set { ipAddressCount_ = value; }
            get { return ipAddressCount_; }
        }

        internal int HddSerialCount
        {
            set { hddSerialCount_ = value; }
            get { return hddSerialCount_; }
        }

        internal int ID { get { return clientID_; } }

        internal bool NeedToCheckAllClientInfo
        {
            set { this.checkedALLClientInfo_NeedToCheck_ = value; }
            get { return checkedALLClientInfo_NeedToCheck_; }
        }

        internal bool NeedToCheckAllMacAddress
        {
            set { this.checkedALLMacAddress_NeedToCheck_ = value; }
            get { return checkedALLMacAddress_NeedToCheck_; }
        }

        internal bool NeedToCheckAllIPAddress
        {
            set { this.checkedAllIPAddress_NeedToCheck_ = value; }
            get { return checkedAllIPAddress_NeedToCheck_; }
        }

        internal bool NeedToCheckAllHDDSerial
        {
            set { this.checkedALLHDDSerial_NeedToCheck_ = value; }
            get { return checkedALLHDDSerial_NeedToCheck_; }
        }

        public override bool Equals(object obj)
        {
            // A null argument, or an object of another type, fails the as-cast and compares
            // unequal.
            ClientAdvanceCheckInfo c = obj as ClientAdvanceCheckInfo;
            if (c == null)
            {
                return false;
            }

            if ((object)this == c)
            {
                return true;
            }

            // Counters and flags are ignored here: two instances with ID 7 are equal even if one
            // has MacAddressCount 3 and the other 0.
            return c.ID == this.ID;
        }

        public override int GetHashCode()
        {
            // Returns the ID itself, which agrees with Equals because equal IDs give equal hash
            // codes.
            return this.ID;
        }

    }

}
