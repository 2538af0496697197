// In-house namespaces that the guild, guild-war, chat and PvP files (and CGame) import and take no type from: empty declarations.
namespace Brirario.Game.ChatChannel { }
namespace Brirario.Game.EventSystem { }
namespace Brirario.Game.PVP { }
namespace Brirario.GardeMex.Database { }
namespace Brirario.GardeMex.GameMode { }
namespace Brirario.GardeMex.Parts { }
namespace Brirario.Helpers { }
namespace Brirario.ServerManaging { }
