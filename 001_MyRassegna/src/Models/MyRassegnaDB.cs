/*
 * Keeps one shared SQLite connection for the app's reviews ("Rassegna" rows), their per-review
 * headers ("Rassegne") and favourites ("Preferiti"). The connection is created when Instance is
 * first read, and it resolves the file location through the IFileHelper registered with
 * DependencyService. Each query method picks its filter from the id argument: a nonzero id selects
 * by review id, while zero selects by date. Dates are bound as DateTime.ToString() text, so writes
 * and date lookups only match when they produce the same string. Most methods catch exceptions and
 * discard them, so a failed write leaves the tables unchanged.
 */
using System;
using SQLite;
using System.Collections.Generic;
using MyRassegna.Helpers;
using Xamarin.Forms;

namespace MyRassegna.Models
{
    public class MyRassegnaDB : IDisposable
    {
        static MyRassegnaDB instance;
        string dbPath;
        string dbName;
        SQLiteConnection connection;

        public void Dispose()
        {
        }

        /// <summary>
        /// Created lazily on first access, and every later call returns the same object and
        /// connection.
        /// </summary>
        public static MyRassegnaDB Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MyRassegnaDB();
                    return instance;
                }
                else
                    return instance;
            }
        }


        /// <summary>
        /// Private, so Instance is the only way to get the object; an IFileHelper must already be
        /// registered when Instance is first read.
        /// </summary>
        MyRassegnaDB()
        {
            dbName = "MyRassegna.db";
            var fhelper = DependencyService.Get<IFileHelper>();
            dbPath = fhelper.getPath(dbName);
            myOpenOrCreate();
        }

        /// <summary>
        /// The connection is closed before the file is deleted. Reopening then finds no file and
        /// takes the create branch, so the three tables come back empty.
        /// </summary>
        public void DeleteDB()
        {
            var fhelper = DependencyService.Get<IFileHelper>();
            connection?.Close();
            fhelper.DeleteFile(dbPath);
            myOpenOrCreate();
        }

        /// <summary>
        /// Tables are created only when the file is missing. An existing file is opened as it is,
        /// without any schema check.
        /// </summary>
        void myOpenOrCreate()
        {
            try
            {
                var fhelper = DependencyService.Get<IFileHelper>();
                if (fhelper.FileExists(dbPath))
                {
                    // With storeDateTimeAsTicks false, DateTime columns are read and written as
                    // text, the same form the string-bound parameters in this class use.
                    connection = new SQLiteConnection(dbPath, storeDateTimeAsTicks: false);
                }
                else
                {
                    connection = new SQLiteConnection(dbPath, storeDateTimeAsTicks: false);
                    connection.CreateTable<clRassegneTB>();
                    connection.CreateTable<clRassegnaTB>();
                    connection.CreateTable<clPreferitiTB>();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// GROUP BY makes each source appear once, and empty or null sources are skipped. For
        /// example, rows "A","A","B","" give ["Seleziona Fonte &gt; ","A","B"].
        /// </summary>
        public List<string> getFonte(string monitoraggio, int id, DateTime date)
        {
            List<clRassegnaTB> list = null;
            if (id != 0)
                list = connection.Query<clRassegnaTB>("SELECT tipoFonte FROM Rassegna WHERE tipoFonte <> '' and not tipoFonte is null and monitoraggio = ? and idR = ? GROUP BY tipoFonte", monitoraggio, id);
            else
                list = connection.Query<clRassegnaTB>("SELECT tipoFonte FROM Rassegna WHERE tipoFonte <> '' and not tipoFonte is null and monitoraggio = ? and publishingDate = ? GROUP BY tipoFonte", monitoraggio, date.ToString());
            var gl = new List<string>();
            // The prompt is always the first entry, even when no rows match, so the list is never
            // empty.
            gl.Add("Seleziona Fonte > ");
            foreach (var item in list)
            {
                gl.Add(item.tipoFonte);
            }
            return gl;
        }

        public List<string> getAutore(string monitoraggio, int id, DateTime date)
        {
            List<clRassegnaTB> list = null;
            try
            {
                if (id != 0)
                    list = connection.Query<clRassegnaTB>("SELECT autore FROM Rassegna WHERE autore <> '' and not autore is null and monitoraggio = ? and idR = ? GROUP BY autore", monitoraggio, id);
                else
                    list = connection.Query<clRassegnaTB>("SELECT autore FROM Rassegna WHERE autore <> '' and not autore is null and monitoraggio = ? and publishingDate = ? GROUP BY autore", monitoraggio, date.ToString());
            }
            catch (Exception exz)
            {
                string es = exz.Message;
            }
            var gl = new List<string>();
            // Like getFonte: one prompt entry first, then each distinct non-empty author.
            gl.Add("Seleziona Autore > ");
            foreach (var item in list)
            {
                gl.Add(item.autore);
            }
            return gl;
        }

        /// <summary>
        /// Unlike the other two pickers, this list has no prompt entry and keeps empty tags. Any
        /// tag containing "Prime pagine" (case-insensitive, current culture) is moved to the front.
        /// </summary>
        public List<string> getTags(string monitoraggio, int id, DateTime date)
        {
            List<clRassegnaTB> list = null;
            try
            {
                if (id != 0)
                    list = connection.Query<clRassegnaTB>("SELECT tag FROM Rassegna WHERE monitoraggio = ? and idR = ? GROUP BY tag", monitoraggio, id);
                else
                    list = connection.Query<clRassegnaTB>("SELECT tag FROM Rassegna WHERE monitoraggio = ? and publishingDate = ? GROUP BY tag", monitoraggio, date.ToString());
            }
            catch (Exception exz)
            {
                string es = exz.Message;
            }

            var gl = new List<string>();
            foreach (var item in list)
            {
                // Trace for grouped tags [Cronaca, Prime pagine, Sport]: after Cronaca the list is
                // [Cronaca]; Insert(0) gives [Prime pagine, Cronaca]; Sport is appended. When
                // several tags match, each later one goes ahead of the earlier ones.
                if (item.tag.IndexOf("Prime pagine", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    if (gl.Count == 0)
                        gl.Add(item.tag);
                    else
                        gl.Insert(0, item.tag);
                }
                else
                    gl.Add(item.tag);
            }
            return gl;
        }

        public List<clPreferitiTB> getPreferiti()
        {
            var tableQuery = connection.Query<clPreferitiTB>("SELECT * FROM Preferiti");
            return tableQuery;
        }

        /// <summary>
        /// A nonzero id deletes the favourite with that article id. Zero deletes every favourite
        /// whose stored publishingDate text equals date.ToString().
        /// </summary>
        public void deletePreferiti(int id, DateTime date)
        {
            try
            {
                if (id != 0)
                {
                    string sQ = "delete from Preferiti WHERE id = ?";
                    connection.Query<clPreferitiTB>(sQ, id);
                }
                else
                {
                    string sQ = "delete from Preferiti WHERE publishingDate = ?";
                    connection.Query<clPreferitiTB>(sQ, date.ToString());
                }
            }
            catch (Exception exc)
            {
                string ex = exc.Message;
            }
        }

        public void insertPreferiti(string monitoraggio, int idR, int id, string titolo, string link, string linkImmagine, string completo, string autore, string tag, int tagId, DateTime publishingDate, string fonte)
        {
            try
            {
                string sqlp = "INSERT INTO Preferiti(monitoraggio, idR, id, titolo, link, linkImmagine, completo, autore, tag, tagId, publishingDate, tipoFonte) " +
                   "VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ? )";

                // Double quotes are stripped only from titolo and completo. The other strings are
                // stored unchanged.
                connection.Query<clPreferitiTB>(sqlp, monitoraggio, idR, id, titolo.Replace("\"", ""), link, linkImmagine, completo.Replace("\"", ""), autore, tag, tagId, publishingDate.ToString(), fonte);
            }
            catch (Exception exc)
            {
                string ex = exc.Message;
            }
        }

        /// <summary>
        /// Removes every article row of one review, so it is typically run before that review's
        /// rows are written again.
        /// </summary>
        public void deleteRassegna(string monitoraggio, int idR)
        {
            try
            {
                connection.Query<clRassegnaTB>("DELETE FROM Rassegna WHERE monitoraggio = ? AND idR = ?", monitoraggio, idR);
            }
            catch (Exception exc)
            {
                string ex = exc.Message;
            }
        }

        /// <summary>
        /// The SQL text is run exactly as given, with no bound parameters, and the result is
        /// discarded.
        /// </summary>
        public void bulkInsertRassegna(string sql)
        {
            connection.Query<clRassegnaTB>(sql);
        }

        public void insertRassegna(string monitoraggio, int idR, int id, string titolo, string link, string linkImmagine, string completo, string autore, string tag, DateTime publishingDate, string fonte)
        {
            try
            {
                // Unlike insertPreferiti, titolo and completo are stored here without removing
                // quotes.
                connection.Query<clRassegnaTB>("INSERT INTO Rassegna (monitoraggio, idR, id, titolo, link, linkImmagine, completo, autore, tag, publishingDate, tipoFonte) " +
                  "VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ? )", monitoraggio, idR, id, titolo, link, linkImmagine, completo, autore, tag, publishingDate.ToString(), fonte);
            }
            catch (Exception exc)
            {
                string ex = exc.Message;
            }
        }

        /// <summary>
        /// A nonzero id returns the rows of that review. Zero returns the rows whose publishingDate
        /// text matches. If the query throws, the result is null rather than an empty list.
        /// </summary>
        public List<clRassegnaTB> getRassegna(string monitoraggio, int id, DateTime date)
        {
            List<clRassegnaTB> tableQuery = null;
            try
            {
                if (id != 0)
                {
                    tableQuery = connection.Query<clRassegnaTB>("SELECT * FROM Rassegna WHERE monitoraggio = ? and idR = ?", monitoraggio, id);
                    return tableQuery;
                }
                else
                {
                    tableQuery = connection.Query<clRassegnaTB>("SELECT * FROM Rassegna WHERE monitoraggio = ? and publishingDate = ?", monitoraggio, date.ToString());
                    return tableQuery;
                }
                
            }
            catch (Exception exc)
            {
                string ex = exc.Message;
            }
            return tableQuery;
        }

        public List<clRassegneTB> getRassegne(string monitoraggio)
        {
            // The newest entries come first, sorted on the stored data column value.
            var tableQuery = connection.Query<clRassegneTB>("SELECT * FROM Rassegne WHERE monitoraggio = ? ORDER BY data DESC", monitoraggio);
            return tableQuery;
        }


        /// <summary>
        /// Returns true when no header exists for this monitoraggio and id, or when the stored
        /// modificato differs from the given one. The caller can then refresh and record it with
        /// UpdateRassegne.
        /// </summary>
        public bool checkRassegne(string monitoraggio, int id,  DateTime modificato)
        {
            var res = false;
            var tableQuery = connection.Query<clRassegneTB>("SELECT * FROM Rassegne WHERE monitoraggio = ? AND id = ?", monitoraggio, id);
            if (tableQuery.Count == 0)
                res = true;
            else
            {
                // Only the first matching row is compared; UpdateRassegne keeps one row per key.
                if (tableQuery[0].modificato != modificato)
                    res = true;
            }
            return res;
        }

        /// <summary>
        /// Delete-then-insert acts as an upsert, so at most one header row remains per key.
        /// </summary>
        public void UpdateRassegne(string monitoraggio, int id, DateTime date, DateTime modificato)
        {
            if (id != 0)
            {
                try
                {
                    // For a nonzero id the key is monitoraggio plus id, and the date is just
                    // stored.
                    connection.Query<clRassegneTB>("DELETE FROM Rassegne WHERE monitoraggio = ? AND id = ?", monitoraggio, id);
                    string sQ = "INSERT INTO Rassegne(monitoraggio, id, data, modificato) VALUES(?, ?, ?, ?)";
                    connection.Query<clRassegneTB>(sQ, monitoraggio, id, date.ToString(), modificato.ToString());
                }
                catch (Exception exc)
                {
                    string ex = exc.Message;
                }
            }
            else
            {
                try
                {
                    // For id 0 the date is part of the key, so date-based headers for different
                    // days of the same monitoraggio coexist.
                    connection.Query<clRassegneTB>("DELETE FROM Rassegne WHERE monitoraggio = ? AND id = 0 AND data = ?", monitoraggio, date.ToString());
                    connection.Query<clRassegneTB>("INSERT INTO Rassegne (monitoraggio, id, data, modificato) VALUES(?, ?, ?, ?)",
                                 monitoraggio, id, date.ToString(), modificato.ToString());
                }
                catch (Exception exc)
                {
                    string ex = exc.Message;
                }

            }
        }
    }

}
