using System.Collections.Generic;

/// <summary>Benchmark scores of known device models.</summary>
public class Devices
{
    public List<Device> devices = new List<Device>();

    public Device FindDeviceByName(string name)
    {
        return devices.Find(d => d.name == name);
    }
}
