/// <summary>
/// Contract for objects exposing a single parameterless m_Update method.
/// </summary>
public interface IUpdateable 
{
  void m_Update();
}
