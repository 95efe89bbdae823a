/*
 * Plain record of a friend's id, name and online flag.
 */
namespace MMO.Client.Unity.Reseption
{
    public class FriendInfo
    {
        public int id;
        public string name;
        public bool online;
    }
}
