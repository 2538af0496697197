/*
 * Enum of requirement kinds, and a serializable wrapper holding a TempDict array.
 */
using System;

public enum RequirementType
{
  fuel = 0,
  armor = 1,
  ammo = 2,
  vehicle = 3,
  damage = 4,
  cooldown = 5,
  weapon = 6
}

[Serializable]
public struct TempDictArrayWrapper
{
  public TempDict[] objects;
} 
