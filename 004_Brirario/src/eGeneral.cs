// eGeneral: names of the balance's general keys (Balance.GetGeneralData) that the client code names.
public enum eGeneral
{
	// Cap of the guild-war critical, dodge and counter chances (Fighter reads the same key).
	guildWarMaxFullUpgradedItemPercentage = 186,
}
