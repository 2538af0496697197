// Stand-ins for the outside namespaces that the game only imports and takes no type from: empty declarations.
// An empty namespace is seen only inside its own assembly, so Brirario.csproj compiles this file, not Sdks.csproj.
namespace Beldavo { }
namespace Cookie.Stores { }
namespace DG.Tweening { }
namespace I2.Loc { }
namespace JsonFx.Json { }
namespace MEC { }
namespace ProjectNitro.Scripts { }
namespace RDG { }
namespace SimpleJSON { }
namespace Store { }
namespace Stores { }
namespace System.Runtime.Remoting.Contexts { }
namespace TbsFramework.Managers { }
namespace UnityStore { }
namespace USR { }
namespace Xft { }
namespace ZenFulcrum.EmbeddedBrowser { }
namespace ZennoNorClient { }
namespace Amazon.Runtime { }
namespace Amazon.CognitoIdentity { }
namespace GameMessages { }
namespace GameResource { }
namespace P31 { }
namespace P31RestKit { }
namespace p31.rest.json { }
namespace p31.rest.request { }
