/*
 * Holds one Webdisk.DAL.User data-access instance and exposes no members.
 */
using Webdisk.Model;
using Webdisk.DAL;
namespace BLL
{
    public class UserBLL
    {
        private Webdisk.DAL.User dal = new Webdisk.DAL.User();

    }

}
