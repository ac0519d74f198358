/// <summary>
/// Plain data holder for device, app and session fields, with no logic. uid and ts are long,
/// version_code and stage are int, and every is_ flag starts at 0. td_device_id, channel and os
/// start with the default values shown, so a caller that leaves them unset still sends those
/// values.
/// </summary>
public class ReqBaseBean
{
    public string device_id;
    public string imei;
    public string imei1;
    public string oaid;
    public string vaid;
    public string aaid;
    public string mac;
    public string did;
    public long uid;
    public string os_version;
    public string version_name;
    public int version_code;
    public string network;
    public string pixel;
    public long ts;
    public string brand;
    public string model;
    //token
    public string token;
    public int stage;
    public string api_level;
    public string platform;
    public string group;
    public string plan;
    public int is_u = 0;
    public int is_r = 0;
    public int is_d = 0;
    public int is_b = 0;
    public int is_c = 0;
    public int is_a = 0;
    public int is_s = 0;
    public int is_v = 0;
    public int is_accessbility = 0;
    //渠道包名
    public string app_id;
    public string td_device_id = "";
    public string channel = "owner";
    public string os = "android";
}
