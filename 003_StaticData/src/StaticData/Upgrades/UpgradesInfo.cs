/*
 * Changes a vehicle record's stats in place for an upgrade level, and works out upgrade cost and
 * duration from that vehicle's price. Each Apply method adds a share of the current stat that
 * grows linearly with level, reaching a fixed maximum percent at level 5. Armor is the exception
 * for speed, which it subtracts. CalcEndPrice is built on CalcTimeSeconds. Both pricing methods
 * look the vehicle up in StaticDb.Instance.
 */
namespace StaticData.Upgrades
{
    public static class UpgradesInfo
    {
        /// <summary>
        /// The share is taken from the stat's current value, so repeated calls compound. With
        /// damage 100 at level 5 it adds 60, giving 160; a second call adds 96, giving 256.
        /// </summary>
        public static void ApplyUpgradeTower(vehicle record, int iLevel)
        {
            record.damage.Value +=
                AddPersentLerp(record.damage.Value, 60, 5, iLevel);
        }


        public static void ApplyUpgradeGun(vehicle record, int iLevel)
        {
            record.attackspeed.Value +=
                AddPersentLerp(record.attackspeed.Value, 25, 5, iLevel);
        }


        public static void ApplyUpgradeArmor(vehicle record, int iLevel)
        {
            record.hardness.Value +=
                AddPersentLerp(record.hardness.Value, 40, 5, iLevel);

            // Armor trades speed for hardness; at level 5 a speed of 100 loses 50.
            record.speed.Value -=
                AddPersentLerp(record.speed.Value, 50, 5, iLevel);
        }


        public static void ApplyUpgradeTrack(vehicle record, int iLevel)
        {
            record.hardness.Value +=
                AddPersentLerp(record.hardness.Value, 20, 5, iLevel);

            record.speed.Value +=
                AddPersentLerp(record.speed.Value, 20, 5, iLevel);
        }


        public static void ApplyUpgradeEngine(vehicle record, int iLevel)
        {
            record.speed.Value +=
                AddPersentLerp(record.speed.Value, 40, 5, iLevel);
        }


        /// <summary>
        /// Worked example: 100 at 60% max, level 2 of 5, gives 100*0.6 = 60, then 60*0.4 = 24. The
        /// int cast truncates, so small stats can gain 0 (3 at 20%, level 1, is 0.12). Levels past
        /// iLevelsMax are not clamped.
        /// </summary>
        public static int AddPersentLerp(int iVal, int iPersentMax, int iLevelsMax, int iLevel)
        {
            float fPersentOnLevel = iVal * (iPersentMax / 100f);
            float fCurPersent = fPersentOnLevel * (iLevel / (float)iLevelsMax);

            return (int)fCurPersent;
        }


        public static int CalcStartPrice(int iLevel, int iVehicleId)
        {
            int iVehiclePrice = StaticDb.Instance.vehicle[iVehicleId].price.Value;

            // Ten percent of price, times level squared and the multiplier. Price 1000 at level 3
            // with multiplier 1.0 gives 100*9 = 900.
            float fApplyPrice = (iVehiclePrice / 100f) * 10f;

            return (int)(fApplyPrice * iLevel * iLevel *
                StaticDb.Instance.vehicle[iVehicleId].upgrade_price_mult.Value);
        }


        public static int CalcTimeSeconds(int iLevel, int iVehicleId)
        {
            int iVehiclePrice = StaticDb.Instance.vehicle[iVehicleId].price.Value;

            // Twenty percent of price, so with equal multipliers time is twice the start price.
            // Price 1000 at level 3 with multiplier 1.0 gives 1800 seconds.
            float fApplyTime = (iVehiclePrice / 100f) * 20f;

            return (int)(fApplyTime * iLevel * iLevel *
                StaticDb.Instance.vehicle[iVehicleId].upgrade_time_mult.Value);
        }


        public static int CalcEndPrice(int iLevel, int iVehicleId)
        {
            int iTimeSeconds = CalcTimeSeconds(iLevel, iVehicleId);
            // One unit per whole minute, truncated: 1800 seconds gives 30. Anything under 60
            // seconds is raised to the minimum of 1 below.
            int iPrice = (int)(iTimeSeconds / 60f);

            if (iPrice < 1)
                return 1;

            return iPrice;
        }
    }
}
