/// <summary>One device model with its benchmark score.</summary>
public class Device
{
    public string name;
    public int avgPoint;

    public Device(string name, int avgPoint)
    {
        this.name = name;
        this.avgPoint = avgPoint;
    }
}
