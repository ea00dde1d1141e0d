// Stand-in for the cloud web service: serves the app's web-service calls and project downloads on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using ARC.valratia_apps;

namespace Cloud
{
    /// <summary>
    /// Answers POST /WS/WebService.asmx/&lt;Operation&gt; (url-encoded form fields, one per array
    /// item) with the operation's result serialised in the http://tempuri.org/ namespace, and
    /// GET /WS/GetAppV2.aspx?authGuid=&amp;fileId= with the project file's bytes; a failure is a
    /// 500 with its message as plain text. Its data comes from the CloudData folder: accounts.txt
    /// (id, email, password, username), projects.txt (the project index) with the
    /// project files it names, servo-profiles.txt with servo-&lt;id&gt;.xml. Accounts added and
    /// download counts live in memory.
    /// </summary>
    public sealed class CloudServer
    {
        const string NAMESPACE = "http://tempuri.org/";

        /// <summary>
        /// Where one line per request goes; the console by default.
        /// </summary>
        public Action<string> Output = Console.WriteLine;

        public readonly string DataFolder = Path.Combine(AppContext.BaseDirectory, "CloudData");

        static readonly CountryCls[] COUNTRIES = { new CountryCls { ID = 1, CountryName = "Canada" }, new CountryCls { ID = 2, CountryName = "Germany" }, new CountryCls { ID = 3, CountryName = "Japan" } };
        static readonly EZBuilderCategoryInfo[] CATEGORIES = { new EZBuilderCategoryInfo { Id = 1, Title = "Wheeled Rover" }, new EZBuilderCategoryInfo { Id = 2, Title = "Humanoid" }, new EZBuilderCategoryInfo { Id = 3, Title = "Robot Arm" } };

        sealed class Account
        {
            public int Id;
            public string Email, Password, Username, Key = Guid.NewGuid().ToString();
        }

        sealed class Project
        {
            public EZBuilderFileInfoV4 Info;
            public string File;
            public int Category;
        }

        sealed class Profile
        {
            public EZBuilderServoProfile Info;
            public string Owner;
        }

        readonly HttpListener _listener = new HttpListener();
        readonly List<Account> _accounts = new List<Account>();
        readonly List<Project> _projects = new List<Project>();
        readonly List<Profile> _profiles = new List<Profile>();

        public CloudServer(int port)
        {
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");

            foreach (string[] a in rows("accounts.txt"))
                _accounts.Add(new Account { Id = int.Parse(a[0]), Email = a[1], Password = a[2], Username = a[3] });

            foreach (string[] p in rows("projects.txt"))
                _projects.Add(new Project
                {
                    File = p[1],
                    Category = int.Parse(p[3]),
                    Info = new EZBuilderFileInfoV4
                    {
                        Id = int.Parse(p[0]), OwnerUsername = p[2], IsPublic = p[4] == "yes", IsCertified = p[5] == "yes", IsRevolution = p[6] == "yes", IsMobileOptimized = p[7] == "yes",
                        CreatedDateTime = DateTime.Parse(p[8], CultureInfo.InvariantCulture), ModifiedDateTime = DateTime.Parse(p[9], CultureInfo.InvariantCulture),
                        DownloadCnt = int.Parse(p[10]), Filename = p[11], Description = p[12], FileSize = new FileInfo(Path.Combine(DataFolder, p[1])).Length
                    }
                });

            foreach (string[] s in rows("servo-profiles.txt"))
                _profiles.Add(new Profile { Owner = s[1], Info = new EZBuilderServoProfile { ID = int.Parse(s[0]), LastModified = DateTime.Parse(s[2], CultureInfo.InvariantCulture), Title = s[3], Description = s[4] } });
        }

        /// <summary>
        /// The tab-separated rows of a data file, without its # comment lines.
        /// </summary>
        IEnumerable<string[]> rows(string file)
        {
            return File.ReadAllLines(Path.Combine(DataFolder, file)).Where(l => l.Length > 0 && !l.StartsWith("#")).Select(l => l.Split('\t'));
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await _listener.GetContextAsync();
                    }
                    catch (Exception) when (!_listener.IsListening)
                    {
                        return;
                    }
                    _ = Task.Run(() => serve(context));
                }
            });
        }

        public void Stop()
        {
            _listener.Close();
        }

        /// <summary>
        /// Makes the server copy of a project newer: its modified date becomes now.
        /// </summary>
        public void MakeNewer(int fileId)
        {
            var info = _projects.Single(p => p.Info.Id == fileId).Info;
            lock (_projects)
                info.ModifiedDateTime = new DateTime(DateTime.Now.Ticks);
            Output("project " + fileId + " modified " + info.ModifiedDateTime.ToString("s"));
        }

        void serve(HttpListenerContext context)
        {
            string operation = context.Request.Url.AbsolutePath;
            int status = 200;
            try
            {
                byte[] body;
                if (context.Request.HttpMethod == "GET" && operation == "/WS/GetAppV2.aspx")
                {
                    body = getApp(context.Request.QueryString["authGuid"], int.Parse(context.Request.QueryString["fileId"]));
                    context.Response.ContentType = "application/octet-stream";
                }
                else if (context.Request.HttpMethod == "POST" && operation.StartsWith("/WS/WebService.asmx/"))
                {
                    operation = operation.Substring("/WS/WebService.asmx/".Length);
                    var form = new Dictionary<string, List<string>>();
                    foreach (string pair in new StreamReader(context.Request.InputStream).ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] nv = pair.Split('=');
                        string name = WebUtility.UrlDecode(nv[0]);
                        if (!form.ContainsKey(name))
                            form[name] = new List<string>();
                        form[name].Add(WebUtility.UrlDecode(nv.Length > 1 ? nv[1] : string.Empty));
                    }

                    object result = invoke(operation, name => form.TryGetValue(name, out var v) ? v[0] : throw new CloudError("Missing field " + name), name => form.TryGetValue(name, out var v) ? v : new List<string>());
                    var xml = new MemoryStream();
                    new XmlSerializer(result.GetType(), NAMESPACE).Serialize(xml, result);
                    body = xml.ToArray();
                    context.Response.ContentType = "text/xml; charset=utf-8";
                }
                else
                {
                    throw new CloudError("No such page: " + context.Request.HttpMethod + " " + operation);
                }

                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception ex)
            {
                status = 500;
                byte[] message = Encoding.UTF8.GetBytes(ex is CloudError ? ex.Message : ex.ToString());
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.ContentLength64 = message.Length;
                context.Response.OutputStream.Write(message, 0, message.Length);
            }
            context.Response.Close();
            Output(operation + " " + status);
        }

        sealed class CloudError(string message) : Exception(message);

        Account caller(string key)
        {
            lock (_accounts)
                return _accounts.FirstOrDefault(a => a.Key == key) ?? throw new CloudError("Unknown authGuid");
        }

        /// <summary>
        /// The project the caller may read: a public one or one of the caller's own.
        /// </summary>
        Project project(Account account, int id)
        {
            return _projects.FirstOrDefault(p => p.Info.Id == id && (p.Info.IsPublic || p.Info.OwnerUsername == account.Username)) ?? throw new CloudError("No such file: " + id);
        }

        byte[] getApp(string key, int id)
        {
            Project p = project(caller(key), id);
            lock (_projects)
                p.Info.DownloadCnt++;
            return File.ReadAllBytes(Path.Combine(DataFolder, p.File));
        }

        object invoke(string operation, Func<string, string> field, Func<string, List<string>> fields)
        {
            switch (operation)
            {
                case "GetWebAuthGuid":
                    lock (_accounts)
                        return _accounts.FirstOrDefault(a => a.Email.Equals(field("email"), StringComparison.OrdinalIgnoreCase) && a.Password == field("password"))?.Key ?? string.Empty;
                case "VerifyUserV2":
                    lock (_accounts)
                        return _accounts.Any(a => a.Key == field("authGuid"));
                case "GetCountryList":
                    return COUNTRIES;
                case "AddUserV2":
                    lock (_accounts)
                    {
                        if (_accounts.Any(a => a.Email.Equals(field("email"), StringComparison.OrdinalIgnoreCase)))
                            throw new CloudError("An account with the email " + field("email") + " already exists");
                        if (!COUNTRIES.Any(c => c.ID == int.Parse(field("countryId"))))
                            throw new CloudError("Unknown country");
                        var account = new Account { Id = _accounts.Max(a => a.Id) + 1, Email = field("email"), Password = field("password"), Username = field("username") };
                        _accounts.Add(account);
                        return account.Key;
                    }
                case "GetEZBuilderCategoryList":
                    return CATEGORIES;
                case "GetEZBuilderCustomerListV2":
                    caller(field("authGuid"));
                    lock (_accounts)
                        return _accounts.Select(a => new EZBuilderCustomerV3 { ID = a.Id, Username = a.Username, AppCount = _projects.Count(p => p.Info.IsPublic && p.Info.OwnerUsername == a.Username) }).Where(c => c.AppCount > 0).ToArray();
                case "GetEZBuilderFileListV4":
                    return fileList(caller(field("authGuid")), fields("categoryIds").Select(int.Parse).ToArray(), bool.Parse(field("publicOnly")), field("sortType"), int.Parse(field("customerId")), field("searchText"),
                        bool.Parse(field("isCertified")), bool.Parse(field("isRevolution")), bool.Parse(field("isMobile")));
                case "GetEZBuilderFileInfoV4":
                    lock (_projects)
                        return project(caller(field("authGuid")), int.Parse(field("id"))).Info;
                case "GetServoProfileListV2":
                    string owner = caller(field("authGuid")).Username;
                    return _profiles.Where(s => s.Owner == owner).Select(s => s.Info).ToArray();
                case "GetServoProfileV2":
                    owner = caller(field("authGuid")).Username;
                    Profile profile = _profiles.FirstOrDefault(s => s.Info.ID == int.Parse(field("id")) && s.Owner == owner) ?? throw new CloudError("No such servo profile: " + field("id"));
                    return File.ReadAllText(Path.Combine(DataFolder, "servo-" + profile.Info.ID + ".xml"));
                default:
                    throw new CloudError("Unknown operation " + operation);
            }
        }

        /// <summary>
        /// Public files (publicOnly) or the caller's own, private ones included; -1 or no category
        /// and customer -1 match any; a flag set asks for files that have it. Newest or most
        /// downloaded first.
        /// </summary>
        int[] fileList(Account account, int[] categoryIds, bool publicOnly, string sortType, int customerId, string searchText, bool isCertified, bool isRevolution, bool isMobile)
        {
            string author;
            lock (_accounts)
                author = _accounts.FirstOrDefault(a => a.Id == customerId)?.Username;

            lock (_projects)
            {
                var found = _projects.Where(p =>
                    (publicOnly ? p.Info.IsPublic : p.Info.OwnerUsername == account.Username)
                    && (categoryIds.Length == 0 || categoryIds.Contains(-1) || categoryIds.Contains(p.Category))
                    && (customerId == -1 || p.Info.OwnerUsername == author)
                    && (searchText == string.Empty || (p.Info.Filename + " " + p.Info.Description).Contains(searchText, StringComparison.OrdinalIgnoreCase))
                    && (!isCertified || p.Info.IsCertified) && (!isRevolution || p.Info.IsRevolution) && (!isMobile || p.Info.IsMobileOptimized)).Select(p => p.Info);

                return (sortType == "Downloads" ? found.OrderByDescending(i => i.DownloadCnt) : found.OrderByDescending(i => i.ModifiedDateTime)).Select(i => i.Id).ToArray();
            }
        }
    }
}
