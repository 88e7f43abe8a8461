/*
 * Handles the paste button of the content pane by finishing a cut or copy whose selected paths
 * were stored in Session, moving or copying each folder or file into the folder shown in
 * currentPathTxt. Permission checks run first. Each selected entry is then turned into an
 * owner-prefixed source and target path, checked against the target owner's space quota, applied
 * on disk and through the file DAL, and followed by size updates in the user table. Session key
 * seltype chooses the mode ("1" moves, "2" copies), and selcount says how many entries the keys
 * a1..aN hold. At the end the cached listings are dropped and the page reloads on the current
 * path.
 */
using Scripting;
using System;
using System.Data;
using System.IO;
using System.Web.UI;
using Webdisk.DAL;
using Webdisk.DBUtility;
using Webdisk.Model;

namespace Webdisk
{
  public partial class ContentPane : Page
  {
    /// <summary>
    /// Every error exit goes through Server.Transfer to message_err.aspx with a localized text from
    /// xml. Server.Transfer ends processing of this request, so no later step runs for the
    /// remaining entries.
    /// </summary>
    private void ImageContentPaste_Click(object sender, ImageClickEventArgs e)
    {
      // Paths built below that do not start with '/' already carry an owner name, while '/' paths
      // are relative to ViewState "my". This block therefore applies the cross-owner checks before
      // anything else.
      if (path1.Substring(0, 1) != "/")
      {
        // Denied when GetIsReadAll holds for the stored limit pair and no owner ("my") is set.
        if (allpath.GetIsReadAll(this.ViewState["limit1"].ToString(), this.ViewState["limit2"].ToString()) && this.ViewState["my"].ToString() == "")
        {
          Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized10"), true);
          return;
        }
        // Adding is refused unless GetAdd allows it for this owner, with an exception when the
        // signed-in user is the owner.
        if (!allpath.GetAdd(this.ViewState["my"].ToString(), limit1, limit2) && this.ViewState["username"].ToString() != this.ViewState["my"].ToString())
        {
          Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized10"), true);
          return;
        }
        // Pasting across owners requires both users to have the same team URL.
        if (user.GetUserTeamURL(this.ViewState["username"].ToString()) != user.GetUserTeamURL(this.ViewState["my"].ToString()))
        {
          Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/cannotpaste"), true);
          return;
        }
      }
      // The signed-in user's own level must grant limit1 "1" regardless of whose space is shown.
      if (user.GetUserLevelItem(Session["username"].ToString(), "limit1") != "1")
      {
        Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized11"), true);
        return;
      }
      // When a "LoginOther" cache entry exists for the owner, the owner's login row is reloaded
      // using the password cookie decrypted with Tools.Key. That row's limit1 flag must also be
      // "1".
      if (base.Cache["LoginOther" + this.ViewState["my"].ToString()] != null)
      {
        DataRow dataRow = new Webdisk.DAL.Login().GetShow(this.ViewState["my"].ToString(), Webdisk.DBUtility.Tools.Decrypt(Request.Cookies["password"].Value, Webdisk.DBUtility.Tools.Key));
        if (dataRow["limit1"].ToString() != "1")
        {
          Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/notauthorized12"), true);
          return;
        }
      }
      // Without a seltype nothing is pasted, and the handler only clears caches and reloads.
      if (Session["seltype"] != null)
      {
        // Mode "1" is the cut: entries are moved, and the selection is cleared afterwards.
        if (Session["seltype"].ToString() == "1")
        {
          // Selected entries are numbered from 1, so the loop reads Session "a1" through
          // "a{selcount}".
          for (int index = 1; index <= Convert.ToInt16(Session["selcount"]); ++index)
          {
            string item = Session["a" + index].ToString();
            int last = item.Length - 1;
            // This backward search covers indices 1..last, so a match at the last index means the
            // entry ends with '/' and is a folder.
            int slash = item.LastIndexOf("/", item.Length - 1, last);
            if (slash == item.Length - 1)
            {
              // This finds the slash before the trailing one. For "/docs/pics/" prevSlash is 5,
              // and the Substring below yields "pics/", trailing slash included.
              int prevSlash = item.LastIndexOf("/", item.Length - 2, last - 1);
              // An entry beginning with '/' belongs to the current owner and gets that name
              // prefixed. For example, "/docs/pics/" with owner "alice" becomes
              // "alice/docs/pics/", and pasting into "/work" gives the target "alice/work/pics/".
              string source = item.StartsWith("/") ? this.ViewState["my"].ToString() + item : item;
              string target;
              if (currentPathTxt.Text.StartsWith("/"))
                target = this.ViewState["my"].ToString() + currentPathTxt.Text + "/" + item.Substring(prevSlash + 1, last - prevSlash);
              else
                target = currentPathTxt.Text + "/" + item.Substring(prevSlash + 1, last - prevSlash);
              // Joining currentPathTxt with "/" can produce "//" when the current folder is the
              // root "/", and this collapses it.
              target = target.Replace("//", "/");
              // When source and target resolve to the same physical folder, the entry is skipped.
              if (Other.GetPath(source) != Other.GetPath(target))
              {
                // The owner is the text before the first '/', which for "alice/work/pics/" is
                // "alice".
                string sourceUser = source.Substring(0, source.IndexOf("/"));
                string targetUser = target.Substring(0, target.IndexOf("/"));
                // For "/docs/pics/" this yields folder "/docs/" and name "pics". The folder keeps
                // its surrounding slashes because later calls join owner + folder + name directly.
                string folder = item.Remove(item.Length - 1, 1);
                folder = folder.Remove(folder.LastIndexOf("/") + 1, folder.Length - (folder.LastIndexOf("/") + 1));
                string name = item.Remove(item.Length - 1, 1);
                name = name.Substring(name.LastIndexOf("/") + 1, name.Length - (name.LastIndexOf("/") + 1));
                // For an entry that already carries an owner, such as "bob/docs/pics/", this
                // strips "bob" so the folder becomes "/docs/".
                if (folder != "/")
                  folder = folder.Substring(folder.IndexOf("/"));
                // usedSize is the current byte total of the target owner's whole tree.
                long usedSize = IOTools.CountLength(Other.GetPath(targetUser));
                // A limit of 0 means no quota. Moving within one owner never fails here, because
                // the bytes stay in the same tree.
                if (user.GetCountLength2(targetUser) != 0L && usedSize + IOTools.CountLength(Other.GetPath(sourceUser + folder + name)) > user.GetCountLength2(targetUser) && sourceUser != targetUser)
                {
                  Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/exceeds1"), true);
                }
                else
                {
                  // Because both paths share the owner prefix, a target that starts with the
                  // source is inside the folder being moved, for example "alice/docs/" into
                  // "alice/docs/x/docs/".
                  if (target.StartsWith(source))
                  {
                    Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/cannotbeitssub-directorycut"), true);
                    return;
                  }
                  // Before a cross-owner move, the target owner's recorded size becomes used plus
                  // incoming bytes in whole megabytes. Integer division truncates, so 4.5 MB is
                  // stored as 4.
                  if (sourceUser != targetUser && !Directory.Exists(Other.GetPath(target)))
                  {
                    Model.reg model = new Model.reg();
                    model.Name = targetUser;
                    model.Spacetotal = Convert.ToInt32((usedSize + IOTools.CountLength(Other.GetPath(sourceUser + folder + name))) / 1024L / 1024L);
                    user.UpdateSize(model);
                  }
                  // The last character of each resolved path is dropped, which removes the
                  // trailing separator before MoveFolder is called.
                  string from = Other.GetPath(source).Remove(Other.GetPath(source).Length - 1, 1);
                  string to = Other.GetPath(target).Remove(Other.GetPath(target).Length - 1, 1);
                  FileSystemObjectClass fileSystem = new FileSystemObjectClass();
                  // The physical move happens only when no folder of that name exists at the
                  // target. The DAL update below runs either way.
                  if (!fileSystem.FolderExists(Other.GetPath(target)))
                    fileSystem.MoveFolder(from, to);
                  fileSystem = null;
                  // The DAL moves the folder's records from the source owner and folder to the
                  // target owner under path1.
                  file.MoveDir(sourceUser, this.ViewState["path1"].ToString(), folder, name, targetUser);
                  // After a cross-owner move, the source owner's size is recomputed from disk in
                  // megabytes.
                  if (sourceUser != targetUser)
                    user.UpdateSize(new Model.reg { Name = sourceUser, Spacetotal = Convert.ToInt32(IOTools.CountLength(Other.GetPath(sourceUser)) / 1024L / 1024L) });
                }
              }
            }
            else
            {
              // File entry: the last '/' separates the file name, so "/docs/a.txt" gives fileName
              // "a.txt".
              int fileSlash = item.LastIndexOf("/", last, last);
              string fileName = item.Substring(fileSlash + 1, last - fileSlash);
              string source = item.StartsWith("/") ? this.ViewState["my"].ToString() + item : item;
              string target;
              if (currentPathTxt.Text.StartsWith("/"))
                target = this.ViewState["my"].ToString() + currentPathTxt.Text + "/" + fileName;
              else
                target = currentPathTxt.Text + "/" + fileName;
              // Two passes are needed because a single Replace leaves "///" as "//". The second
              // pass reduces that to "/".
              target = target.Replace("//", "/");
              target = target.Replace("//", "/");
              if (Other.GetPath(source) != Other.GetPath(target))
              {
                string sourceUser = source.Substring(0, source.IndexOf("/"));
                string targetUser = target.Substring(0, target.IndexOf("/"));
                // For a file, the folder keeps everything up to and including the last '/', so
                // "/docs/a.txt" gives "/docs/".
                string folder = item.Remove(item.LastIndexOf("/") + 1, item.Length - (item.LastIndexOf("/") + 1));
                string name = item.Substring(item.LastIndexOf("/") + 1, item.Length - (item.LastIndexOf("/") + 1));
                if (folder != "/")
                  folder = folder.Substring(folder.IndexOf("/"));
                long usedSize = IOTools.CountLength(Other.GetPath(targetUser));
                FileInfo fileInfo = new FileInfo(Other.GetPath(sourceUser + folder + name));
                // The quota is checked against the file's exact byte length, and only for
                // cross-owner moves.
                if (user.GetCountLength2(targetUser) != 0L && usedSize + fileInfo.Length > user.GetCountLength2(targetUser) && sourceUser != targetUser)
                {
                  Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/exceeds2"), true);
                  return;
                }
                // Overwriting an existing file of another owner requires edit rights from GetEdit.
                // The error names the file.
                if (File.Exists(Other.GetPath(target)) && !allpath.GetEdit(sourceUser, folder, targetUser) && sourceUser != targetUser)
                  Server.Transfer("message_err.aspx?info=" + fileInfo.Name + xml.GetStr("ContentPane/notauthorized13"), true);
                // The target owner's size is raised only when the file is new there, since a
                // replaced file does not add a new entry.
                if (sourceUser != targetUser && !File.Exists(Other.GetPath(target)))
                {
                  Model.reg model = new Model.reg();
                  model.Name = targetUser;
                  model.Spacetotal = Convert.ToInt32((usedSize + fileInfo.Length) / 1024L / 1024L);
                  user.UpdateSize(model);
                }
                // The DAL move receives folder.Length + 1 along with the folder and name.
                file.MoveFile(sourceUser, this.ViewState["path1"].ToString(), folder, folder.Length + 1, name, targetUser);
                // The physical move is skipped if the source is gone or the target already exists,
                // so an existing target file is left in place.
                if (File.Exists(Other.GetPath(source)) && !File.Exists(Other.GetPath(target)))
                  File.Move(Other.GetPath(source), Other.GetPath(target));
                if (sourceUser != targetUser)
                  user.UpdateSize(new Model.reg { Name = sourceUser, Spacetotal = Convert.ToInt32(IOTools.CountLength(Other.GetPath(sourceUser)) / 1024L / 1024L) });
              }
            }
            // Each moved entry is blanked so it cannot be pasted a second time.
            Session["a" + index] = "";
          }
          // The cached listings under the cut's source path, both the plain key and its "tu"
          // variant, are dropped because they no longer match the disk.
          Session["selcount"] = "0";
          if (Session["srcpath"] != null && base.Cache[Session["srcpath"].ToString()] != null)
            base.Cache.Remove(Session["srcpath"].ToString());
          if (Session["srcpath"] != null && base.Cache[Session["srcpath"].ToString() + "tu"] != null)
            base.Cache.Remove(Session["srcpath"].ToString() + "tu");
        }
        else if (Session["seltype"].ToString() == "2")
        {
          // Mode "2" copies. The path parsing matches the cut branch, but this branch leaves the
          // Session selection in place.
          for (int index = 1; index <= Convert.ToInt16(Session["selcount"]); ++index)
          {
            string item = Session["a" + index].ToString();
            int last = item.Length - 1;
            int slash = item.LastIndexOf("/", item.Length - 1, last);
            if (slash == item.Length - 1)
            {
              int prevSlash = item.LastIndexOf("/", item.Length - 2, last - 1);
              string source = item.StartsWith("/") ? this.ViewState["my"].ToString() + item : item;
              string target;
              if (currentPathTxt.Text.StartsWith("/"))
                target = this.ViewState["my"].ToString() + currentPathTxt.Text + "/" + item.Substring(prevSlash + 1, last - prevSlash);
              else
                target = currentPathTxt.Text + "/" + item.Substring(prevSlash + 1, last - prevSlash);
              target = target.Replace("//", "/");
              target = target.Replace("//", "/");
              if (Other.GetPath(source) != Other.GetPath(target))
              {
                string sourceUser = source.Substring(0, source.IndexOf("/"));
                string targetUser = target.Substring(0, target.IndexOf("/"));
                string folder = item.Remove(item.Length - 1, 1);
                folder = folder.Remove(folder.LastIndexOf("/") + 1, folder.Length - (folder.LastIndexOf("/") + 1));
                string name = item.Remove(item.Length - 1, 1);
                name = name.Substring(name.LastIndexOf("/") + 1, name.Length - (name.LastIndexOf("/") + 1));
                if (folder != "/")
                  folder = folder.Substring(folder.IndexOf("/"));
                long usedSize = IOTools.CountLength(Other.GetPath(targetUser));
                // Copying always adds bytes, so the quota applies even within one owner.
                if (user.GetCountLength2(targetUser) != 0L && usedSize + IOTools.CountLength(Other.GetPath(sourceUser + folder + name)) > user.GetCountLength2(targetUser))
                {
                  Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/exceeds3"), true);
                  return;
                }
                if (target.StartsWith(source))
                {
                  Server.Transfer("message_err.aspx?info=" + xml.GetStr("ContentPane/cannotbeitssub-directorycopy"), true);
                  return;
                }
                // The target owner's recorded size is always raised by the copied folder's size in
                // megabytes, rounded down.
                Model.reg model = new Model.reg();
                model.Name = targetUser;
                model.Spacetotal = Convert.ToInt32((usedSize + IOTools.CountLength(Other.GetPath(sourceUser + folder + name))) / 1024L / 1024L);
                user.UpdateSize(model);
                // The files are copied on disk with copydir, and DupDir then duplicates the
                // folder's records for the target owner.
                copydir(Other.GetPath(source), Other.GetPath(target));
                file.DupDir(sourceUser, this.ViewState["path1"].ToString(), folder, name, targetUser);
              }
            }
            else
            {
              int fileSlash = item.LastIndexOf("/", last, last);
              string fileName = item.Substring(fileSlash + 1, last - fileSlash);
              string source = item.StartsWith("/") ? this.ViewState["my"].ToString() + item : item;
              string target;
              if (currentPathTxt.Text.StartsWith("/"))
                target = this.ViewState["my"].ToString() + currentPathTxt.Text + "/" + fileName;
              else
                target = currentPathTxt.Text + "/" + fileName;
              target = target.Replace("//", "/");
              target = target.Replace("//", "/");
              if (Other.GetPath(source) != Other.GetPath(target))
              {
                string sourceUser = source.Substring(0, source.IndexOf("/"));
                string targetUser = target.Substring(0, target.IndexOf("/"));
                string folder = item.Remove(item.Length - 1, 1);
                folder = folder.Remove(folder.LastIndexOf("/") + 1, folder.Length - (folder.LastIndexOf("/") + 1));
                string name = item.Substring(item.LastIndexOf("/") + 1, item.Length - (item.LastIndexOf("/") + 1));
                if (folder != "/")
                  folder = folder.Substring(folder.IndexOf("/"));
                long usedSize = IOTools.CountLength(Other.GetPath(targetUser));
                FileInfo fileInfo = new FileInfo(Other.GetPath(sourceUser + folder + name));
                // When the quota would be exceeded, the error is reported through Tools.info
                // rather than Server.Transfer, and the copy is skipped.
                if (user.GetCountLength2(targetUser) != 0L && usedSize + fileInfo.Length > user.GetCountLength2(targetUser))
                {
                  Webdisk.DBUtility.Tools.info("message_err.aspx?info=" + xml.GetStr("ContentPane/exceeds2"), 0, "");
                }
                else
                {
                  // The same edit-right rule as in a move applies when a copy would overwrite
                  // another owner's existing file.
                  if (File.Exists(Other.GetPath(target)) && !allpath.GetEdit(sourceUser, folder, targetUser) && sourceUser != targetUser)
                    Server.Transfer("message_err.aspx?info=" + fileInfo.Name + xml.GetStr("ContentPane/notauthorized13"), true);
                  Model.reg model = new Model.reg();
                  model.Name = targetUser;
                  model.Spacetotal = Convert.ToInt32((usedSize + fileInfo.Length) / 1024L / 1024L);
                  user.UpdateSize(model);
                  file.DupFile(sourceUser, folder, name, this.ViewState["path1"].ToString(), targetUser);
                  // File.Copy with overwrite set to true replaces any file already at the target.
                  if (File.Exists(Other.GetPath(source)))
                    File.Copy(Other.GetPath(source), Other.GetPath(target), true);
                }
              }
            }
          }
        }
      }
      // The listings cached for the current path and its "tu" variant are removed so that the
      // reload reads fresh data.
      if (base.Cache[path] != null)
        base.Cache.Remove(path);
      if (base.Cache[path + "tu"] != null)
        base.Cache.Remove(path + "tu");
      // The pane reloads on the current folder, which is URL-encoded because it can contain '/'
      // and other characters.
      Server.Transfer("ContentPane.aspx?path=" + Server.UrlEncode(currentPathTxt.Text));
    }
  }
}
