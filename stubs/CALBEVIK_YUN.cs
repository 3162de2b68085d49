// Stand-in for the cloud check CALBEVIK.CALBEVIK_YUN, a server that can't be had here:
// it always refuses.
namespace CALBEVIK
{
    public static class CALBEVIK_YUN
    {
        public static string YUN_YAN_ZHENG(string customerId, string password)
        {
            return "云验证服务不可用";
        }
    }
}
