/*
 * Fetches monitorings, reviews, tags, chapters and articles from a remote endpoint through
 * form-encoded POST requests, and caches reviews and articles in the app database App.db. Each
 * fetch loads the credentials saved in Impostazioni, choosing the guest pair when App.Ospite is
 * set, and sends them through a fresh ICustomWebRequest from DependencyService. Results go into
 * the four lists this instance holds, or into shared App state such as SelRassegna.capitoli and
 * SelectedTags. The fetches read the credentials that Login saves, and getTags, getCapitoli and
 * getRassegna also rely on App.SelMonitoraggio and App.SelRassegna having been set.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

using MyRassegna.Helpers;

using Xamarin.Forms;
using Newtonsoft.Json;
using Plugin.PushNotification;
using Plugin.FirebaseCloudMessaging;

namespace MyRassegna.Models
{
    /// <summary>
    /// Each fetch clears and refills the Items list of an existing container instead of replacing
    /// it, so any code that holds a reference to the list sees the new content.
    /// </summary>
    public class clMyRassegna
    {
        /// <summary>
        /// Lista dei monitoraggi ritornata da Login   
        /// </summary>
        public clItemMonitoraggi monitoraggi { get; set; }

        /// <summary>
        /// Lista delle rassegne recuperate per il monitoraggio selezionato   
        /// </summary>
        public Rassegne rassegne { get; set; }

        /// <summary>
        /// Rassegna attiva   
        /// </summary>
        public Rassegna rassegna { get; set; }

        /// <summary>
        /// Rassegna preferiti   
        /// </summary>
        public Rassegna preferiti { get; set; }

        /// <summary>
        /// Costruttore
        /// </summary>
        public clMyRassegna()
        {
            // Every container builds its own empty Items list, so callers can read Items before
            // any fetch has run.
            monitoraggi = new clItemMonitoraggi();
            rassegne = new Rassegne();
            rassegna = new Rassegna();
            preferiti = new Rassegna();
        }

        /// <summary>
        /// Rende un valore sicuro all'interno di una stringa SQL delimitata da doppi apici
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles each double quote so that the value can sit inside a "..." literal in the
            // INSERT built below; for example a"b becomes a""b. Null becomes an empty string, so a
            // missing field is stored as "" and not as NULL.
            return value == null ? "" : value.Replace("\"", "\"\"");
        }

        /// <summary>
        /// UpdateToken
        /// </summary>
        public void UpdateToken1(string Username, string Token)
        {
            // Create a request for the URL.
            ICustomWebRequest req = DependencyService.Get<ICustomWebRequest>(DependencyFetchTarget.NewInstance);

            // Sends the token only, as a query parameter of a GET; Username is not used, and both
            // the response and its success flag are discarded.
            req.Create("http://demo.syvifen.it/myrassegna/index.php?Token=" + Token, "application/x-www-form-urlencoded", "GET", -1);
            string strOut; bool ok = req.GetResponse(out strOut);
        }
        /// <summary>
        /// UpdateToken
        /// </summary>
        public bool UpdateToken(string Username, string Token)
        {
            // Create a request for the URL.
            ICustomWebRequest req = DependencyService.Get<ICustomWebRequest>(DependencyFetchTarget.NewInstance);
            req.Create("https://www.lorvilin.com/mobile.php", "application/x-www-form-urlencoded", "POST", -1);
            // Posts the email and token with action=token; only the email goes through UrlEncode.
            string str = "user_email=" + WebUtility.UrlEncode(Username) + "&token=" + Token + "&action=token";
            var requestBytes = System.Text.Encoding.UTF8.GetBytes(str);
            req.WriteToStream(requestBytes, 0, requestBytes.Length);
            string strOut; bool ok = req.GetResponse(out strOut);
            // The response is ignored and the result is true every time, so a caller can't tell
            // whether the token was registered.
            return true;
        }

        /// <summary>
        /// Funzione di login
        /// </summary>
        /// <param name="Username">Account di lorviLin</param>
        /// <param name="Password">Password account</param>
        /// <returns></returns>
        public bool Login(string Username, string Password)
        {
            // Create a request for the URL.
            ICustomWebRequest req = DependencyService.Get<ICustomWebRequest>(DependencyFetchTarget.NewInstance);

            // Login posts to the root endpoint, while the other fetches add App.SelMonitoraggio to
            // the path; action=monitoraggi asks for the account's monitorings.
            req.Create("https://www.lorvilin.com/mobile.php", "application/x-www-form-urlencoded", "POST", -1);

            // Email and password are URL-encoded because they come from the user; for example a&b
            // is sent as a%26b, so it can't split the form fields.
            string str = "user_email=" + WebUtility.UrlEncode(Username) + "&user_password=" + WebUtility.UrlEncode(Password) + "&action=monitoraggi";
            var requestBytes = System.Text.Encoding.UTF8.GetBytes(str);
            req.WriteToStream(requestBytes, 0, requestBytes.Length);
            // The ok flag is not checked; success is judged only by whether strOut parses into a
            // non-empty list.
            string strOut; bool ok = req.GetResponse(out strOut);
            // i counts the monitorings received, and it decides both whether credentials are saved
            // and what the method returns.
            int i = 0;
            try
            {
                // Invalid JSON throws before Clear runs, so in that case the previous monitorings
                // stay in Items.
                List<clItemMonitoraggio> tmp = JsonConvert.DeserializeObject<List<clItemMonitoraggio>>(strOut);
                monitoraggi.Items.Clear();
                foreach (clItemMonitoraggio r in tmp)
                {
                    monitoraggi.Items.Add(r);
                    i++;
                }
            }
            catch (Exception e)
            {
                // Any parse failure makes the login return false, and nothing is saved.
                string txt = e.Message;
                return false;
            }
            // Regular and guest logins write separate credential slots, so a guest login leaves
            // the account's Username/Password unchanged, and the reverse holds too.
            if (!App.Ospite)
            {
                if (i > 0)
                {
                    // The existing settings are loaded first, so that saving changes only the
                    // credentials and keeps the colors, volume and font size.
                    Impostazioni i1 = new Impostazioni();
                    i1.Load();
                    i1.Username = Username;
                    i1.Password = Password;
                    i1.Save();
                    // The push token comes from a different plugin on each platform:
                    // CrossPushNotification on Android and CrossFirebaseCloudMessaging on iOS. It
                    // is sent only when it is neither null nor empty, and other platforms send
                    // nothing.
                    if (Device.RuntimePlatform == "Android")
                    {
                        if (CrossPushNotification.Current.Token != null)
                            if (CrossPushNotification.Current.Token != "")
                            {
                                UpdateToken(Username, CrossPushNotification.Current.Token);
                            }

                    }
                    else if (Device.RuntimePlatform == "iOS")
                    {
                        if (CrossFirebaseCloudMessaging.Current.Token != null)
                            if (CrossFirebaseCloudMessaging.Current.Token != "")
                            {
                                UpdateToken(Username, CrossFirebaseCloudMessaging.Current.Token);
                            }

                    }
                }
            }
            else if (i > 0)
            {
                // A guest login stores its pair in OUsername/OPassword and registers no push
                // token.
                Impostazioni i1 = new Impostazioni();
                i1.Load();
                i1.OUsername = Username;
                i1.OPassword = Password;
                i1.Save();
            }
            // An empty list counts as a failed login, although Items has already been cleared by
            // then.
            return i > 0;
        }

        /// <summary>
        /// Recupera l'elenco delle rassegne attive per il monitoraggio selezionato   
        /// </summary>
        public void getRassegne()
        {
            // Credentials come from the saved settings on every call: the guest pair when
            // App.Ospite is set, the account pair otherwise; getTags, getCapitoli and getRassegna
            // use the same choice.
            Impostazioni imp = new Impostazioni();
            imp.Load();
            string Username;
            string Password;
            if (App.Ospite)
            {
                Username = imp.OUsername;
                Password = imp.OPassword;
            }
            else
            {
                Username = imp.Username;
                Password = imp.Password;
            }
            // Create a request for the URL.
            ICustomWebRequest req = DependencyService.Get<ICustomWebRequest>(DependencyFetchTarget.NewInstance);

            // The request goes to the endpoint of the selected monitoring, asking with action
            // ultimi7 and num=30.
            req.Create("https://www.lorvilin.com/" + App.SelMonitoraggio + "/mobile.php", "application/x-www-form-urlencoded", "POST", -1);

            string str = "user_email=" + WebUtility.UrlEncode(Username) + "&user_password=" + WebUtility.UrlEncode(Password) + "&action=ultimi7&num=30";
            var requestBytes = System.Text.Encoding.UTF8.GetBytes(str);
            req.WriteToStream(requestBytes, 0, requestBytes.Length);
            string strOut; bool ok = req.GetResponse(out strOut);

            // Without an answer the reviews already stored are listed.
            List<ItemRassegne> tmp = ok ? JsonConvert.DeserializeObject<List<ItemRassegne>>(strOut) : new List<ItemRassegne>();
            for (int i = 0; i < tmp.Count; i++)
            {
                // When data and modificato differ, and checkRassegne returns true for this id and
                // modification date, deleteRassegna is called for that id; UpdateRassegne then
                // records the dates from the response.
                if (tmp[i].data != tmp[i].modificato)
                    if (App.db.checkRassegne(App.SelMonitoraggio, tmp[i].id, tmp[i].modificato))
                        App.db.deleteRassegna(App.SelMonitoraggio, tmp[i].id);
                App.db.UpdateRassegne(App.SelMonitoraggio, tmp[i].id, tmp[i].data, tmp[i].modificato);
            }
            // The list shown is always rebuilt from the database and not from the response, so
            // entries stored earlier stay; only id and data are copied, and modificato keeps its
            // default.
            List<clRassegneTB> recs = App.db.getRassegne(App.SelMonitoraggio);
            rassegne.Items.Clear();
            foreach (clRassegneTB r in recs)
            {
                rassegne.Items.Add(new ItemRassegne { id = r.id, data = r.data });
            }
        }
        /// <summary>
        /// Recupera elenco tags dell'issue attiva
        /// </summary>
        /// <returns>Lista dei tags</returns>
        public List<string> getTags()
        {
            Impostazioni imp = new Impostazioni();
            imp.Load();
            string Username;
            string Password;
            if (App.Ospite)
            {
                Username = imp.OUsername;
                Password = imp.OPassword;
            }
            else
            {
                Username = imp.Username;
                Password = imp.Password;
            }

            // Create a request for the URL.
            ICustomWebRequest req = DependencyService.Get<ICustomWebRequest>(DependencyFetchTarget.NewInstance);

            req.Create("https://www.lorvilin.com/" + App.SelMonitoraggio + "/mobile.php", "application/x-www-form-urlencoded", "POST", -1);

            // Asks for the tags of the selected review (App.SelRassegna.id) with action
            // tagslineare.
            string str = "user_email=" + WebUtility.UrlEncode(Username) + "&user_password=" + WebUtility.UrlEncode(Password) + "&issue=" + App.SelRassegna.id.ToString() + "&action=tagslineare";
            var requestBytes = System.Text.Encoding.UTF8.GetBytes(str);
            req.WriteToStream(requestBytes, 0, requestBytes.Length);
            string strOut; bool ok = req.GetResponse(out strOut);

            Dictionary<string, TagItem> tmp;
            try
            {
                // Removes the ordina flag so that the rest parses as a dictionary of TagItem,
                // whose shape a bare boolean can't take; for example {"1":{...},"ordina":true}
                // becomes {"1":{...}}. A null or malformed response ends in the catch, which
                // yields no tags.
                strOut = strOut.Replace(",\"ordina\":true", "").Replace(",\"ordina\":false", "");
                tmp = JsonConvert.DeserializeObject<Dictionary<string, TagItem>>(strOut);
            }
            catch (Exception)
            {
                tmp = new Dictionary<string, TagItem>();
            }
            // App.SelectedTags is replaced on every call, and it follows the same key order as the
            // returned names, so index k in both lists refers to the same tag.
            App.SelectedTags = new List<TagItem>();
            List<string> tmp1 = new List<string>();
            foreach (string key in tmp.Keys)
            {
                App.SelectedTags.Add(tmp[key]);
                tmp1.Add(tmp[key].tag);
            }
            return tmp1;
        }

        /// <summary>
        /// getCapitoli 
        /// </summary>
        public void getCapitoli()
        {
            Impostazioni imp = new Impostazioni();
            imp.Load();
            string Username;
            string Password;
            if (App.Ospite)
            {
                Username = imp.OUsername;
                Password = imp.OPassword;
            }
            else
            {
                Username = imp.Username;
                Password = imp.Password;
            }

            // Create a request for the URL.
            ICustomWebRequest req = DependencyService.Get<ICustomWebRequest>(DependencyFetchTarget.NewInstance);

            req.Create("https://www.lorvilin.com/" + App.SelMonitoraggio + "/mobile.php", "application/x-www-form-urlencoded", "POST", -1);

            // Asks for the chapters of the selected review with action capitoli.
            string str = "user_email=" + WebUtility.UrlEncode(Username) + "&user_password=" + WebUtility.UrlEncode(Password) + "&issue=" + App.SelRassegna.id.ToString() + "&action=capitoli";
            var requestBytes = System.Text.Encoding.UTF8.GetBytes(str);
            req.WriteToStream(requestBytes, 0, requestBytes.Length);
            string strOut; bool ok = req.GetResponse(out strOut);

            // A failed request parses "[]", so capitoli becomes an empty list and not null; a body
            // that arrives but is malformed still throws to the caller.
            App.SelRassegna.capitoli = JsonConvert.DeserializeObject<List<clCapitolo>>(ok ? strOut : "[]");
        }

        /// <summary>
        /// Recupera una specifica rassegna 
        /// </summary>
        /// <param name="monitoraggio">Monitoraggio contenitore</param>
        /// <param name="rassegna_id">Id Rassegna selezionata</param>
        /// <returns></returns>
        public myItemRassegne DirectOpenRassegna(string monitoraggio, string rassegna_id)
        {
            // The whole operation sits inside try, so a network, parsing, Base64, non-numeric id
            // or database failure returns null instead of throwing.
            try
            {
                Impostazioni imp = new Impostazioni();
                imp.Load();
                // This method always uses the account pair, whatever App.Ospite is set to.
                string Username = imp.Username;
                string Password = imp.Password;

                // Create a request for the URL.
                ICustomWebRequest req = DependencyService.Get<ICustomWebRequest>(DependencyFetchTarget.NewInstance);

                // The monitoring comes from the parameter and not from App.SelMonitoraggio, so any
                // monitoring can be opened directly.
                req.Create("https://www.lorvilin.com/" + monitoraggio + "/mobile.php", "application/x-www-form-urlencoded", "POST", -1);

                string str = "user_email=" + WebUtility.UrlEncode(Username) + "&user_password=" + WebUtility.UrlEncode(Password) + "&issue=" + rassegna_id + "&action=rassegna";
                var requestBytes = System.Text.Encoding.UTF8.GetBytes(str);
                req.WriteToStream(requestBytes, 0, requestBytes.Length);
                string strOut; bool ok = req.GetResponse(out strOut);

                List<ItemRassegna> tmp = JsonConvert.DeserializeObject<List<ItemRassegna>>(strOut);
                rassegna.Items.Clear();
                // Builds a single multi-row INSERT: each article adds one tuple, separated by
                // commas, and the last one ends with a semicolon; two articles give
                // VALUES(...),(...);.
                string sql = "INSERT INTO Rassegna(monitoraggio, idR, id, titolo, link, linkImmagine, completo, autore, tag, tagId, publishingDate, tipoFonte) VALUES";
                for (int i = 0; i < tmp.Count; i++)
                {
                    // Strings are written in double quotes after SqlText and numbers without
                    // quotes; publishingDate uses the default DateTime.ToString format of the
                    // current culture; titolo and completo are stored Base64-encoded, as they were
                    // received.
                    sql += "(\"" + SqlText(monitoraggio) + "\", " + int.Parse(rassegna_id).ToString() + ", " + tmp[i].id.ToString() + ",\"" + SqlText(tmp[i].titolo) + "\", \"" + SqlText(tmp[i].link) + "\", \"" + SqlText(tmp[i].linkImmagine)
                        + "\", \"" + SqlText(tmp[i].completo) + "\"" + ", \"" + SqlText(tmp[i].autore) + "\", \"" + SqlText(tmp[i].tag) + "\"," + tmp[i].tagId.ToString() + ", \"" + tmp[i].publishingDate.ToString() + "\", \""
                        + SqlText(tmp[i].tipoFonte) + "\" )" + (i < tmp.Count - 1 ? "," : ";");
                    // Title and body arrive as Base64 of UTF-8 text; they are decoded only for the
                    // in-memory list.
                    byte[] databytes = System.Convert.FromBase64String(tmp[i].titolo);
                    string uTitolo = System.Text.Encoding.UTF8.GetString(databytes, 0, databytes.Length);
                    databytes = System.Convert.FromBase64String(tmp[i].completo);
                    string uCompleto = System.Text.Encoding.UTF8.GetString(databytes, 0, databytes.Length);
                    rassegna.Items.Add(new ItemRassegna
                    {
                        id = tmp[i].id,
                        tag = tmp[i].tag,
                        tagId = tmp[i].tagId,
                        titolo = uTitolo,
                        completo = uCompleto,
                        autore = tmp[i].autore,
                        publishingDate = tmp[i].publishingDate,
                        link = tmp[i].link,
                        linkImmagine = tmp[i].linkImmagine,
                        tipoFonte = tmp[i].tipoFonte
                    });
                }
                // With no articles the statement would end at VALUES, which is not a valid INSERT,
                // so the database call is skipped.
                if (tmp.Count > 0) App.db.bulkInsertRassegna(sql);
                // The returned object carries only the review id; the articles are in
                // rassegna.Items.
                return new myItemRassegne { id = int.Parse(rassegna_id) };
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Recupera la rassegna corrente di un monitoraggio
        /// </summary>
        public void getRassegna()
        {

            // getRassegna checks the cache first: stored articles for the monitoring, review id
            // and date are decoded and returned without any network request.
            Impostazioni imp = new Impostazioni();
            imp.Load();
            List<clRassegnaTB> recs = App.db.getRassegna(App.SelMonitoraggio, App.SelRassegna.id, App.SelRassegna.data);
            if (recs.Count != 0)
            {
                rassegna.Items.Clear();
                foreach (clRassegnaTB r in recs)
                {
                    byte[] databytes = System.Convert.FromBase64String(r.titolo);
                    string uTitolo = System.Text.Encoding.UTF8.GetString(databytes, 0, databytes.Length);
                    databytes = System.Convert.FromBase64String(r.completo);
                    string uCompleto = System.Text.Encoding.UTF8.GetString(databytes, 0, databytes.Length);
                    rassegna.Items.Add(new ItemRassegna
                    {
                        id = r.id,
                        tag = r.tag,
                        tagId = r.tagId,
                        titolo = uTitolo,
                        completo = uCompleto,
                        autore = r.autore,
                        publishingDate = r.publishingDate,
                        link = r.link,
                        linkImmagine = r.linkImmagine,
                        tipoFonte = r.tipoFonte
                    });
                }
                return;
            }
            // punto 2 se non ho copia locale dalla rete
            // reperisco se connesso
            string Username;
            string Password;
            if (App.Ospite)
            {
                Username = imp.OUsername;
                Password = imp.OPassword;
            }
            else
            {
                Username = imp.Username;
                Password = imp.Password;
            }
            // Create a request for the URL.
            ICustomWebRequest req = DependencyService.Get<ICustomWebRequest>(DependencyFetchTarget.NewInstance);

            req.Create("https://www.lorvilin.com/" + App.SelMonitoraggio + "/mobile.php", "application/x-www-form-urlencoded", "POST", -1);
            string str;
            // A review id of 0 means the review is requested by its date, sent as eight digits in
            // year, month, day order.
            if (App.SelRassegna.id != 0)
            {
                str = "user_email=" + WebUtility.UrlEncode(Username) + "&user_password=" + WebUtility.UrlEncode(Password) + "&issue=" + App.SelRassegna.id.ToString() + "&action=rassegna";
            }
            else
            {
                string mydate = App.SelRassegna.data.ToString("yyyyMMdd");
                str = "user_email=" + WebUtility.UrlEncode(Username) + "&user_password=" + WebUtility.UrlEncode(Password) + "&data=" + mydate + "&action=rassegna";
            }
            var requestBytes = System.Text.Encoding.UTF8.GetBytes(str);
            req.WriteToStream(requestBytes, 0, requestBytes.Length);
            string strOut; bool ok = req.GetResponse(out strOut);

            // There is no try here, so a failed or malformed response throws to the caller; the ok
            // flag is not checked.
            List<ItemRassegna> tmp = JsonConvert.DeserializeObject<List<ItemRassegna>>(strOut);
            rassegna.Items.Clear();
            string sql = "INSERT INTO Rassegna(monitoraggio, idR, id, titolo, link, linkImmagine, completo, autore, tag, tagId, publishingDate, tipoFonte) VALUES";
            for (int i = 0; i < tmp.Count; i++)
            {
                // idR takes App.SelRassegna.id, so articles fetched by date are stored under idR
                // 0.
                sql += "(\"" + SqlText(App.SelMonitoraggio) + "\", " + App.SelRassegna.id.ToString() + ", " + tmp[i].id.ToString() + ",\"" + SqlText(tmp[i].titolo) + "\", \"" + SqlText(tmp[i].link) + "\", \"" + SqlText(tmp[i].linkImmagine)
                    + "\", \"" + SqlText(tmp[i].completo) + "\"" + ", \"" + SqlText(tmp[i].autore) + "\", \"" + SqlText(tmp[i].tag) + "\"," + tmp[i].tagId.ToString() + ", \"" + tmp[i].publishingDate.ToString() + "\", \""
                    + SqlText(tmp[i].tipoFonte) + "\" )" + (i < tmp.Count - 1 ? "," : ";");
                byte[] databytes = System.Convert.FromBase64String(tmp[i].titolo);
                string uTitolo = System.Text.Encoding.UTF8.GetString(databytes, 0, databytes.Length);
                databytes = System.Convert.FromBase64String(tmp[i].completo);
                string uCompleto = System.Text.Encoding.UTF8.GetString(databytes, 0, databytes.Length);
                rassegna.Items.Add(new ItemRassegna
                {
                    id = tmp[i].id,
                    tag = tmp[i].tag,
                    tagId = tmp[i].tagId,
                    titolo = uTitolo,
                    completo = uCompleto,
                    autore = tmp[i].autore,
                    publishingDate = tmp[i].publishingDate,
                    link = tmp[i].link,
                    linkImmagine = tmp[i].linkImmagine,
                    tipoFonte = tmp[i].tipoFonte
                });
            }
            // The cache is written only when articles came back, for the same reason as in
            // DirectOpenRassegna.
            if (tmp.Count > 0) App.db.bulkInsertRassegna(sql);
        }
        /// <summary>
        /// Recupera la rassegna dei preferiti   
        /// </summary>
        public void getPreferiti()
        {
            // Favorites come only from the local database; titolo and completo are copied as
            // stored, with no Base64 step, and no records leave the list empty after Clear.
            List<clPreferitiTB> recs = App.db.getPreferiti();
            preferiti.Items.Clear();
            if (recs.Count != 0)
            {
                foreach (clPreferitiTB r in recs)
                {
                    preferiti.Items.Add(new ItemRassegna
                    {
                        id = r.id,
                        tag = r.tag,
                        titolo = r.titolo,
                        completo = r.completo,
                        autore = r.autore,
                        publishingDate = r.publishingDate,
                        link = r.link,
                        linkImmagine = r.linkImmagine,
                        tipoFonte = r.tipoFonte
                    });
                }
                return;
            }
        }
    }
}
