// Brirario.Game.ChatChannel: CGame imports it and takes no type from it; the channels are eChatChannel.
namespace Brirario.Game.ChatChannel
{
}
