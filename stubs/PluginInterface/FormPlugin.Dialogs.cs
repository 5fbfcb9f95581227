// Stand-in for the host SDK's members the plug-in's dialogs call: the loading form's overloads (run a
// process behind the loading form, then the action for success or failure), the grid helper that
// focuses a row by its key, and how the host's module opener treats errors of a module's Load and Shown.
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;

namespace PluginInterface
{
    public partial class FormPlugin
    {
        private const string LoadingMessage = "Түр хүлээнэ үү";

        private static string portalEntryMsgUrl;

        /// <summary>The portal's entry-message page (FOA_SetContact): unless the host sets it, the services stand-in's files.</summary>
        public static string PortalEntryMsgURL
        {
            get { return portalEntryMsgUrl ?? WebApiUrl.TrimEnd('/') + "/files/_ux_entry_msg.php"; }
            set { portalEntryMsgUrl = value; }
        }

        public static bool ShowLoading(FLoadingForm.TheProcess process) =>
            ShowLoading(process, null, null, LoadingMessage);

        public static bool ShowLoading(FLoadingForm.TheProcess process, FLoadingForm.TheActionIfSucceed ifSucceed) =>
            ShowLoading(process, ifSucceed, null, LoadingMessage);

        public static bool ShowLoading(FLoadingForm.TheProcess process, FLoadingForm.TheActionIfSucceed ifSucceed, string message) =>
            ShowLoading(process, ifSucceed, null, message);

        /// <summary>
        /// Runs the process behind the loading form; then runs ifSucceed, or, when the process threw,
        /// reports the error and runs ifFailed. True when the process succeeded.
        /// </summary>
        public static bool ShowLoading(FLoadingForm.TheProcess process, FLoadingForm.TheActionIfSucceed ifSucceed, Action ifFailed, string message)
        {
            Exception error = null;
            FLoadingForm.Run(() =>
            {
                try { process(); }
                catch (Exception ex) { error = ex; }
            }, message);
            if (error == null)
            {
                ifSucceed?.Invoke();
                return true;
            }
            SetOrShowErrMsg(error.Message);
            ifFailed?.Invoke();
            return false;
        }

        /// <summary>Focuses the grid's row whose key field holds the id.</summary>
        public static void SetFocusNewRow_OnGrid(GridView view, DataTable table, int rowId, string keyField)
        {
            for (int rowHandle = 0; rowHandle < view.RowCount; rowHandle++)
            {
                object key = view.GetRowCellValue(rowHandle, keyField);
                if (key != null && key != DBNull.Value && Convert.ToInt32(key) == rowId)
                {
                    view.FocusedRowHandle = rowHandle;
                    return;
                }
            }
        }

        /// <summary>
        /// As Windows Forms does on Windows, where Load and Shown are raised from the message loop: an
        /// exception their handlers throw goes to Application.ThreadException and the form stays open.
        /// (Mono raises both inside ShowDialog, where the exception would end the dialog.)
        /// </summary>
        internal static void ReportLoadAndShownErrors(Form form)
        {
            EventHandlerList events = (EventHandlerList)typeof(Component)
                .GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            foreach (string name in new[] { "LoadEvent", "ShownEvent", "EVENT_LOAD", "EVENT_SHOWN" })
            {
                object key = typeof(Form).GetField(name, BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null);
                EventHandler handlers = key == null ? null : events[key] as EventHandler;
                if (handlers == null) continue;
                events.RemoveHandler(key, handlers);
                events.AddHandler(key, (EventHandler)((sender, e) =>
                {
                    foreach (EventHandler handler in handlers.GetInvocationList())
                    {
                        try { handler(sender, e); }
                        catch (Exception ex) { Application.OnThreadException(ex); }
                    }
                }));
            }
        }

        /// <summary>
        /// As the host's openers do: a module's own SqlConnection member Conn gets an open connection to the
        /// local database, and each "Name=value" argument sets the module's public member of that name.
        /// </summary>
        internal static void SetModuleMembers(Form form, string moduleName, object[] args)
        {
            const BindingFlags Public = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
            FieldInfo conn = form.GetType().GetField("Conn", Public);
            if (conn != null && conn.FieldType == typeof(System.Data.SqlClient.SqlConnection))
                conn.SetValue(form, ConnectToInnerDB(moduleName).object_result);
            foreach (string arg in (args ?? new object[0]).OfType<string>().Where(a => a.Contains("=")))
            {
                string name = arg.Substring(0, arg.IndexOf('=')), value = arg.Substring(arg.IndexOf('=') + 1);
                FieldInfo field = form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public);
                PropertyInfo property = form.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
                Type type = field?.FieldType ?? property?.PropertyType;
                object converted = type == null ? null : Convert.ChangeType(value, type);
                if (field != null) field.SetValue(form, converted);
                else property?.SetValue(form, converted);
            }
        }
    }
}
