// Stand-in for the host's plug-in SDK (PluginInterface): the base form of every plug-in dialog and the
// host's shared services, with only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace PluginInterface
{
    public class ModuleResult
    {
        public object resultList;
        public DialogResult dialogResult = DialogResult.None;
    }

    public partial class FormPlugin : XtraForm
    {
        /// <summary>Address of the host's web API (the services stand-in on this machine); the host sets it.</summary>
        public static string WebApiUrl = "http://127.0.0.1:5080";

        /// <summary>What a module hands back to the host when it closes.</summary>
        public object resultList;

        /// <summary>Arguments the host hands to a module it opens.</summary>
        public object[] moduleArgs;

        public DialogResult ShowDialog(IWin32Window owner, object[] args)
        {
            moduleArgs = args;
            return owner == null ? ShowDialog() : ShowDialog(owner);
        }

        /// <summary>Runs the process behind a loading form and returns what it returned.</summary>
        public static object ShowLoading(Func<object, object> process, string message)
        {
            object result = null;
            FLoadingForm.Run(() => { result = process(null); }, message);
            return result;
        }

        /// <summary>Opens a module by its type name among the loaded assemblies, as the host's menus do.</summary>
        public static ModuleResult ShowModule(string moduleName, object args = null)
        {
            ModuleResult result = new ModuleResult();
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .FirstOrDefault(t => typeof(Form).IsAssignableFrom(t) && !t.IsAbstract
                    && (t.FullName == moduleName || t.Name == moduleName));
            if (type == null)
                return result;
            using (Form form = (Form)Activator.CreateInstance(type))
            {
                ReportLoadAndShownErrors(form);
                SetModuleMembers(form, moduleName, args as object[]);
                FormPlugin plugin = form as FormPlugin;
                if (plugin != null)
                    result.dialogResult = plugin.ShowDialog(null, args as object[] ?? (args == null ? null : new[] { args }));
                else
                    result.dialogResult = form.ShowDialog();
                result.resultList = plugin?.resultList ?? result.dialogResult;
            }
            return result;
        }
    }
}
