/*
 * Serializable record that pairs a weapon collection id with its colors and sprite.
 */
using UnityEngine;

[System.Serializable]
public class WeaponCollectionData
{
	public eWeaponCollection id;
	public Color nameColor;
	public Color bgColor;
	public ZZSpriteData.eZZSprite spriteId;
}
