/*
 * Holds one Webdisk.DAL.AllPath data-access instance and exposes only a parameterless constructor.
 */
using Webdisk.Model;using Webdisk.DAL;
using System.Data.SqlClient;
namespace BLL
{
    public class AllPathBLL
    {
        private Webdisk.DAL.AllPath dal = new Webdisk.DAL.AllPath();
        public AllPathBLL()
        { }

              

    }
}
