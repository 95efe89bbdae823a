/*
 * Declares one plain class per data table, each field wrapping a column value in the Sql2Cs
 * Variant of that column's type. The classes hold data only and have no methods. Other code
 * reaches the values through Value: UpgradesInfo reads and writes vehicle fields this way, and
 * BonusDb and Bonus keep weapon records.
 */
using Sql2Cs;

namespace StaticData
{
    /// <summary>
    /// Has no fields, so an instance carries no column data at all.
    /// </summary>
    public class friends
    {
    }


    public class inapp
    {
        public Variant<int> id;
        public Variant<int> account_id;
        public Variant<string> name;
        public Variant<string> order;
    }


    public class interactor
    {
        public Variant<int> id;
        public Variant<string> name;
        public Variant<float> max_time;
        public Variant<int> max_stack;
        public Variant<int> is_damage;
    }


    public class item
    {
        public Variant<int> id;
        public Variant<int> storage_id;
        public Variant<int> vehicle_id;
        public Variant<int> upgrade_tower;
        public Variant<int> upgrade_gun;
        public Variant<int> upgrade_armor;
        public Variant<int> upgrade_engine;
        public Variant<int> upgrade_track;
    }


    public class levelup
    {
        public Variant<int> id;
        public Variant<string> name;
        public Variant<int> xp;
    }


    public class storage
    {
        public Variant<int> id;
    }


    public class text
    {
        public Variant<int> id;
        public Variant<string> key;
        public Variant<string> ru;
        public Variant<string> en;
        public Variant<string> pl;
    }


    /// <summary>
    /// UpgradesInfo changes speed, hardness, attackspeed and damage on the record itself through
    /// Value. A vehicle record passed to an Apply method keeps the upgraded numbers afterwards.
    /// </summary>
    public class vehicle
    {
        public Variant<int> id;
        public Variant<string> name;
        /// <summary>
        /// Base for both upgrade cost and upgrade time in UpgradesInfo, which divides it by 100
        /// before scaling.
        /// </summary>
        public Variant<int> price;
        public Variant<int> is_hard_price;
        public Variant<int> show_in_game;
        public Variant<int> speed;
        public Variant<int> hardness;
        public Variant<int> attackspeed;
        public Variant<int> damage;
        /// <summary>
        /// Scale the level-squared formulas in UpgradesInfo: the price multiplier in CalcStartPrice
        /// and the time multiplier in CalcTimeSeconds.
        /// </summary>
        public Variant<float> upgrade_price_mult;
        public Variant<float> upgrade_time_mult;
        public Variant<float> gold_mult;
        public Variant<int> level;
        public Variant<int> type;
    }


    /// <summary>
    /// Bonus holds a reference to a weapon record, since this is a class. An edit to a record shows
    /// through every bonus that holds it.
    /// </summary>
    public class weapon
    {
        public Variant<int> id;
        public Variant<string> name;
        public Variant<float> cooldown;
        public Variant<float> reload_time;
        public Variant<int> bullets_per_attack;
        public Variant<int> bullets_count;
        public Variant<int> bullet_id;
        public Variant<int> weapon_type_id;
        public Variant<float> scatter;
        /// <summary>
        /// Typed bool, unlike the int flag columns such as show_in_game and is_damage.
        /// </summary>
        public Variant<bool> is_alt;
        public Variant<int> show_in_game;
        public Variant<float> shoot_delay;
        public Variant<string> description;
    }


    public class weapon_type
    {
        public Variant<int> id;
        public Variant<string> name;
    }


    public class week_xp_event
    {
        public Variant<int> id;
        public Variant<int> account_id;
        public Variant<int> xp;
        public Variant<string> name;
    }
}
