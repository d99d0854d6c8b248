using Besst.Core.Services.Abstractions.Models.Users;

namespace Besst.Core.DataAccess.Models
{
    /// <summary>
    /// The remembered login user as stored in the local database. IsRemember and IsAgree are
    /// independent flags. User carries the permission info for this login.
    /// </summary>
    public class UserModel
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        public long UserId { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 记住密码
        /// </summary>
        public bool IsRemember { get; set; }

        /// <summary>
        /// 自动登录
        /// </summary>
        public bool IsAgree { get; set; }

        /// <summary>
        /// token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// 执行用户权限信息
        /// </summary>
        public UserInfo User { get; set; }
    }
}
