/*
 * Holds the ids, upgrade type, level and two timing values of one vehicle upgrade as settable
 * properties, with no logic of its own.
 */
using MMO.Common.Operations;
using System.Xml.Serialization;
using MMO.Common.Utils;

namespace MMO.Client.Unity.Reseption
{
    public class ActiveUpgrade
    {
        public int VehicleId { get; set; }
        public int ItemId { get; set; }
        public EUpgradeType UpgradeType { get; set; }
        public int Level { get; set; }
        public int TimeDiff { get; set; }
        public float ResponceTime { get; set; }
    }
}
