/*
 * Pairs a token string with a vehicle id and holds data only.
 */
using System.Xml.Serialization;
using MMO.Common.Utils;

namespace MMO.Client.Unity.Reseption
{
    public class SalesInfo
    {
        public string token;
        public int vehicleId;
    }
}
