/*
 * Restore message that keeps every base behaviour and passes its constructor arguments straight
 * through.
 */
using System.Collections;

public class ServerMessage_Restore : ServerMessage
{
	public ServerMessage_Restore(Hashtable ht, ZZSpriteData.eZZSprite sprite, bool isShowable = false) : base(ht, sprite, isShowable)
	{
	}
}
