/*
 * Plain struct for an article: numeric id, title, contents and a long date.
 */
using UnityEngine;

public struct Article
{
  public int id;
  public string Title;
  public string Contents;
  public long date;
}
