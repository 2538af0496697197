/// <summary>A country of the selector: its number, flag sprite (2000 + number) and name.</summary>
public class Country
{
    public int id;
    public string name;
    public ZZSpriteData.eZZSprite flag;

    public Country(ZZSpriteData.eZZSprite flag)
    {
        this.flag = flag;
        this.id = (int)flag - 2000;
        this.name = CountryDatas.GetCountryName(flag);
    }
}
