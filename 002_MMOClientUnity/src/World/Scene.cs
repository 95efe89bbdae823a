using MMO.Client.Unity.World.Rules;

namespace MMO.Client.Unity.World
{
    /// <summary>
    /// The game level the connection is in, with its rules.
    /// </summary>
    public class Scene
    {
        public Scene()
        {
            RulesImpl = new RulesImpl();
        }

        public RulesImpl RulesImpl { get; private set; }
    }
}
