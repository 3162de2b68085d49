/*
 * Builds a shared fixture that copies settings, images and wavs from the build output under
 * Application.StartupPath. It starts a TDS server on a free loopback port backed by a temporary
 * file and writes SETTINGS.JSON pointing at it. Classes in the "program" collection share one
 * instance and reset its state with WriteSettings, WriteIni, Pool and Round, then check results
 * with Read and Query. Dialogs.Answer runs an action while answering the modal windows it opens,
 * and Private reaches private members by reflection. Parallel runs are off, since all tests share
 * this folder, the database and Application.OpenForms.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ChouJiang.Tests
{
    // The program's folder as the program sees it (Application.StartupPath: under dotnet test the test host's
    // folder), laid out as the build lays out the output folder, with the SQL Server stand-in on a free port.
    public sealed class ProgramFolder : IDisposable
    {
        public readonly string Dir = Application.StartupPath;
        public readonly string ConnectionString;
        private readonly string output = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Holds the folders that were absent before the run; Dispose deletes only these and leaves
        /// pre-existing ones in place.
        /// </summary>
        private readonly List<string> created = new List<string>();
        private readonly Sql2k.TdsServer server;
        private readonly string dbPath = Path.Combine(Path.GetTempPath(), "choujiang-test-" + Guid.NewGuid().ToString("N") + ".db");

        public ProgramFolder()
        {
            foreach (string name in new[] { "settings", "images", "wavs", "logs" })
            {
                if (!Directory.Exists(Path.Combine(Dir, name)))
                {
                    created.Add(Path.Combine(Dir, name));
                }
            }
            // Copies each file under a settings, images or wavs folder of the output to the same
            // relative path under Dir, overwriting any file already there.
            foreach (string file in Directory.GetFiles(output, "*", SearchOption.AllDirectories).Where(f => f.Contains("/settings/") || f.Contains("/images/") || f.Contains("/wavs/")))
            {
                string target = Path.Combine(Dir, file.Substring(output.Length).TrimStart('/'));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            // Binding to port 0 lets the OS pick a free port, which is read back and released so
            // the server can take it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new Sql2k.TdsServer(port, dbPath);
            server.Start();
            // host,port is SQL Server's syntax for a non-default port.
            ConnectionString = "server=127.0.0.1," + port + ";database=choujiang;uid=sa;pwd=test;";
            // This call must follow the ConnectionString assignment, because the JSON embeds the
            // connection string.
            WriteSettings("1");
        }

        public string Ini => Path.Combine(Dir, "settings", "settings.ini");

        /// <summary>
        /// whichDatabase fills SETTINGS_WHICH_DATABASE, and the cloud connection and logging flags
        /// are set to 0.
        /// </summary>
        public void WriteSettings(string whichDatabase)
        {
            File.WriteAllText(Path.Combine(Dir, "settings", "SETTINGS.JSON"), "{\"SETTINGS_WHICH_DATABASE\":\"" + whichDatabase + "\",\"SETTINGS_DATABASE\":\"" + ConnectionString + "\",\"SETTINGS_CAN_CONN_YUN\":\"0\",\"SETTINGS_CAN_WRITE_LOG\":\"0\"}");
        }

        // settings.ini as shipped, with the given keys changed
        public void WriteIni(params string[] keyValues)
        {
            // Copying from the output each time drops keys changed by earlier tests. keyValues
            // alternates key and value, so an odd count throws at the last i + 1.
            File.Copy(Path.Combine(output, "settings", "settings.ini"), Ini, true);
            for (int i = 0; i < keyValues.Length; i += 2)
            {
                // Every key is written under the CHOUJIANG section.
                new normemex_class().write_ini_by_sectionKeyValueFilePath("CHOUJIANG", keyValues[i], keyValues[i + 1], Ini);
            }
        }

        public string Read(string key)
        {
            return new normemex_class().read_ini_by_sectionKeyFilePath("CHOUJIANG", key, 1000, Ini);
        }

        public int Execute(string sql)
        {
            return new normemex_class().ExecuteDML(ConnectionString, sql);
        }

        public List<string[]> Query(string sql)
        {
            List<string[]> rows = new List<string[]>();
            using (SqlConnection con = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand(sql, con))
            {
                con.Open();
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        string[] row = new string[dr.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                        {
                            // Every value becomes text, so a NULL reads as an empty string and a
                            // number as its digits.
                            row[i] = dr[i].ToString();
                        }
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        // An empty pool and no rounds, then the given people: signUpNo, name, gender, school
        public void Pool(params string[] people)
        {
            // Both tables are cleared, so rounds added before a Pool call are lost.
            Execute("DELETE FROM choujiang_people100888; DELETE FROM choujiang_round100888;");
            for (int i = 0; i < people.Length; i += 4)
            {
                // Values go in column order. The contact1 column gets "ID" plus the signUpNo, so
                // each person's ID differs, and everyone starts at 谢谢参与.
                Execute("insert into choujiang_people100888 values('" + people[i] + "','1','1','0','0','0','0','0','0','" + people[i + 1] + "','ID" + people[i] + "','1', getdate(), getdate(), getdate(), getdate(), getdate(),'" + people[i + 3] + "','" + people[i + 2] + "','01','谢谢参与','610102','1001',1,'P" + people[i] + "','T','')");
            }
        }

        public void Round(string title, int number, int nan, int nv, int lists)
        {
            // lists is inserted before nv, which matches the column order DialogTests reads back:
            // tempNumber for nan, then no1, then no2.
            Execute("insert into choujiang_round100888 values('" + title + "','R','" + number + "','" + nan + "','" + lists + "','" + nv + "',1)");
        }

        public void Dispose()
        {
            // The server is stopped before its file is deleted.
            server.Stop();
            File.Delete(dbPath);
            foreach (string dir in created)
            {
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }
    }

    /// <summary>
    /// xUnit creates one ProgramFolder for all classes in the "program" collection and disposes it
    /// after the last of them.
    /// </summary>
    [CollectionDefinition("program")]
    public class ProgramCollection : ICollectionFixture<ProgramFolder>
    {
    }

    public static class Dialogs
    {
        // Runs the action; each window it opens meanwhile is answered in turn with the given results (the last
        // one repeats; none: Cancel) and its message kept.
        public static List<string> Answer(Action action, params DialogResult[] answers)
        {
            List<string> seen = new List<string>();
            // Forms already open before the action, such as the form under test, are never
            // answered.
            HashSet<Form> known = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            // A Windows Forms timer ticks on the UI thread from whichever message loop is running,
            // including a modal dialog's own loop. That lets it answer a dialog while the action
            // is blocked inside ShowDialog.
            Timer timer = new Timer { Interval = 30 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Only new, visible, modal windows are answered, and each only once because it
                    // is added to known.
                    if (known.Contains(form) || !form.Visible || !form.Modal)
                    {
                        continue;
                    }
                    known.Add(form);
                    // The message comes from a private msgbox_text field or a public
                    // messageBoxInfo field, falling back to the window title.
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance) ?? form.GetType().GetField("messageBoxInfo");
                    seen.Add(text != null ? (string)text.GetValue(form) : form.Text);
                    // Setting DialogResult closes the modal form. With answers (No, Yes), the
                    // first window gets No and every later one gets Yes, because the index is
                    // capped at the last answer.
                    form.DialogResult = answers.Length == 0 ? DialogResult.Cancel : answers[Math.Min(seen.Count - 1, answers.Length - 1)];
                }
            };
            timer.Start();
            try
            {
                action();
                // Lets ticks and messages still pending at the end of the action run before the
                // timer stops.
                Application.DoEvents();
            }
            finally
            {
                // Stopping in finally means a failing action leaves no timer running.
                timer.Stop();
                timer.Dispose();
            }
            return seen;
        }
    }

    /// <summary>
    /// Looks members up on the object's runtime type, instance members only, so a private member
    /// declared only on a base class is not found; a missing name throws a NullReferenceException.
    /// </summary>
    public static class Private
    {
        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(target, args);
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);
        }

        // A handler of the form as the designer wires it: (sender, EventArgs.Empty)
        public static void Click(object form, string handler)
        {
            // The form itself is passed as sender.
            Call(form, handler, form, EventArgs.Empty);
        }
    }
}
