// In-house namespaces that the gameplay files import and take no type from: empty declarations.
namespace Brirario.Tracking.Enums { }
namespace DradeLio.Living { }
namespace DradeLio.PropertyStorage { }
namespace DradeLio.Diagnostics { }
namespace GameResource { }
namespace Brirario.DataModel { }
namespace Brirario.Tools { }
namespace Brirario.Sound { }
namespace Brirario.GUIs { }
