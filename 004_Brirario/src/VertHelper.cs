/*
 * Serializable record of the four bone indices to assign to one mesh vertex.
 */
using System;

[Serializable]
public class VertHelper
{
	public int vID;

	public int boneIndex0;

	public int boneIndex1;

	public int boneIndex2;

	public int boneIndex3;
}
