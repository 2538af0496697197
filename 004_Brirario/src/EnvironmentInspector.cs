/// <summary>The PlayerPrefs key that names the backend environment (LIVE or STAGING).</summary>
public static class EnvironmentInspector
{
    public static readonly string Key = "Environment";
}
