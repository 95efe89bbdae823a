/*
 * Declares plain record classes whose fields each wrap a column value in a Variant, so any column
 * can hold either a value or null. No field is initialized here. Each stays a null reference until
 * a caller assigns a Variant, so reading Value or IsNull before then throws a
 * NullReferenceException.
 */
using System;
using Sql2Cs;

namespace StaticData
{
    public class account
    {
        public Variant<int> id;
        public Variant<string> access_guid;
        public Variant<string> game_center_id;
        public Variant<string> google_play_id;
        public Variant<string> fb_id;
        public Variant<string> name;
        public Variant<int> money;
        public Variant<int> gold;
        public Variant<int> storage_id;
        /// <summary>
        /// An unset time can be marked through IsNull rather than with a sentinel date.
        /// </summary>
        public Variant<System.DateTime> last_connected_time;
        public Variant<int> expirience;
        public Variant<int> type;
        public Variant<System.DateTime> ban_chat;
        public Variant<System.DateTime> upgrade_start_time;
        public Variant<System.DateTime> create_time;
        public Variant<int> vehicle_id;
        public Variant<System.DateTime> vip_end_time;
    
    }
    public class bans
    {
        public Variant<int> id;
        public Variant<string> type;
        public Variant<string> message;
        public Variant<int> account_id;
        public Variant<int> moderator_account_id;
        public Variant<System.DateTime> date_begin;
        public Variant<System.DateTime> date_end;
    
    }
    public class bullet
    {
        public Variant<int> id;
        public Variant<string> name;
        public Variant<int> bullet_type_id;
        public Variant<float> speed;
        public Variant<float> explosion_radius;
        public Variant<float> power;
        public Variant<float> power2;
        public Variant<float> life_time;
        public Variant<float> life_time_random;
        public Variant<int> interactor_id;
        public Variant<int> interactor2_id;
    
    }
    public class bullet_type
    {
        public Variant<int> id;
        public Variant<string> name;
    
    }

}
