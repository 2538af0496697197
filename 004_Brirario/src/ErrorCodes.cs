/// <summary>Errors of the guild-war event requests.</summary>
public enum ErrorCodes
{
    None = 0,
    General = 1,
}
