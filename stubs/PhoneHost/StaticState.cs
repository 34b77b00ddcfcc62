// Stand-in for the phone platform that hosts the MAUI app: a new start of the app in the same
// process behaves as a new process would, so the static state the app kept is set back to its start.
using System.Reflection;
using com.albedex.fendaria.Core;

namespace PhoneHost
{
    static class StaticState
    {
        static Dictionary<FieldInfo, object> initial;
        static string initialDir;
        const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static IEnumerable<FieldInfo> Fields() =>
            typeof(APPWorkSpace).Assembly.GetTypes()
                .Where(t => !t.Name.Contains('<') && !t.ContainsGenericParameters && !t.IsInterface)
                .SelectMany(t => t.GetFields(Statics))
                .Where(f => !f.IsLiteral && !f.Name.Contains("<>"));

        static object Read(FieldInfo f)
        {
            try { return f.GetValue(null); } catch (TypeInitializationException) { return null; }
        }

        /// <summary>The first start records the static values the app begins with; later starts put them back.</summary>
        public static void Reset(string dataDir)
        {
            if (initial == null)
            {
                initial = new();
                initialDir = dataDir;
                foreach (var f in Fields().Where(f => !f.IsInitOnly)) initial[f] = Read(f);
                return;
            }
            // the app's database connections of the earlier start are closed
            Type.GetType("SQLite.SQLiteAsyncConnection, SQLite-net")?.GetMethod("ResetPool", Type.EmptyTypes)?.Invoke(null, null);
            var app = typeof(APPWorkSpace).Assembly;
            foreach (var f in Fields())
            {
                var value = Read(f);
                if (f.IsInitOnly)
                {
                    // objects the app keeps for good (e.g. its event hub) lose the earlier start's subscribers
                    if (value != null && value.GetType().Assembly == app)
                        foreach (var e in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                                     .Where(e => typeof(Delegate).IsAssignableFrom(e.FieldType)))
                            e.SetValue(value, null);
                    continue;
                }
                if (value is IDisposable d && value.GetType().Assembly == app)
                    try { d.Dispose(); } catch (Exception) { }
                if (!initial.TryGetValue(f, out var start)) continue;
                if (start is string s && s.StartsWith(initialDir)) start = dataDir + s.Substring(initialDir.Length);
                try { f.SetValue(null, start); } catch (Exception) { }
            }
            APPWorkSpace.Logout();
        }
    }
}
