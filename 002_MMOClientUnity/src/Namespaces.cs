// Namespaces that using directives name but that hold none of the code here; each needs one type to exist.

namespace Common { internal class Marker { } }
namespace Security { internal class Marker { } }
namespace SharedEntities { internal class Marker { } }
namespace GarageCore { internal class Marker { } }
namespace MenuCore { internal class Marker { } }
namespace UINavigation { internal class Marker { } }
namespace InteractiveItems { internal class Marker { } }
namespace ItemStatesController { internal class Marker { } }
namespace Weapons.Funnels { internal class Marker { } }
namespace Core.CameraController { internal class Marker { } }
namespace Scripts.Core.SocialPages { internal class Marker { } }
namespace MMO.Client.Basic { internal class Marker { } }
namespace MMO.Client.Unity.Completion.NetToClient { internal class Marker { } }
namespace MMO.Common.Utils { internal class Marker { } }
namespace MMO.Common.PacketInfo { internal class Marker { } }
namespace MMO.Common.Events { internal class Marker { } }
namespace MMO.Common.Externals.DB.Impl { internal class Marker { } }
namespace MMO.Common.Operations.Games { internal class Marker { } }
namespace MMO.Common.Statements { internal class Marker { } }
