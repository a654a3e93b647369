/*
 * Holds a name, a login name and a password as settable strings, filled either through the
 * three-argument constructor or through the empty constructor followed by property sets.
 */
namespace NORROLIO.Model
{
    /// <summary>
    /// UIWEB项
    /// </summary>
    public class UIWebItem
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string WebName { get; set; }

        /// <summary>
        /// 登录名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string PassWord { get; set; }

        public UIWebItem( string webName,string userName,string passWord)
        {
            this.WebName = webName;
            this.UserName = userName;
            this.PassWord = passWord;
        }

        public UIWebItem() { }
    }
}
