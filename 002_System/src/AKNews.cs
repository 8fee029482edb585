using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// The FMP server's announcements for one store and language, with their images saved under the
/// temporary cache; whether an article has been read is kept in PlayerPrefs.
/// </summary>
public class AKNews
{
    const double Timeout = 10d;

    readonly FMPClient fmp;
    readonly string storeName;
    readonly string language;
    readonly string imageFolder;
    volatile IList<Article> articles = new List<Article>().AsReadOnly();

    public AKNews(FMPClient fmp, string storeName, string language)
    {
        this.fmp = fmp;
        this.storeName = storeName;
        this.language = language;
        // Read here, on the main thread, as Unity allows.
        imageFolder = Path.Combine(Path.Combine(Application.temporaryCachePath, "News"), SafeName(storeName));
    }

    /// <summary>
    /// Never null; replaced as a whole when an update succeeds.
    /// </summary>
    public IList<Article> Articles
    {
        get { return articles; }
    }

    public bool HasNews
    {
        get { return articles.Count > 0; }
    }

    /// <summary>
    /// True while one of the articles has not been displayed. Main thread only (PlayerPrefs).
    /// </summary>
    public bool HasUnreadNews
    {
        get
        {
            foreach (var article in articles)
            {
                if (!article.IsDisplayed)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Downloads the announcements and their images in the background, then replaces Articles.
    /// A failure is logged and leaves Articles as they were.
    /// </summary>
    public void UpdateNews()
    {
        Task.Factory.StartNew(() =>
        {
            try
            {
                byte[] data = null;
                if (!fmp.DownloadAnnouncements(language, storeName, Timeout, bytes => data = bytes))
                {
                    Debug.LogWarning("AKNews.UpdateNews(): timed out for " + storeName);
                    return;
                }
                var items = AKJson.Decode(Encoding.UTF8.GetString(data)) as IList;
                if (items == null)
                    throw new FormatException("the announcements are not a JSON array");

                Directory.CreateDirectory(imageFolder);
                var updated = new List<Article>();
                foreach (var item in items)
                {
                    var article = SaveArticle(item as IDictionary);
                    if (article != null)
                        updated.Add(article);
                }
                articles = updated.AsReadOnly();
            }
            catch (Exception ex)
            {
                Debug.LogWarning("AKNews.UpdateNews(): " + storeName + ": " + ex);
            }
        });
    }

    /// <summary>
    /// Saves the image of one announcement and gives its article, or null (logged) when the
    /// entry is incomplete or its image fails.
    /// </summary>
    Article SaveArticle(IDictionary item)
    {
        string id = item == null ? null : Text(item, "Id");
        string image = item == null ? null : Text(item, "Image");
        if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(image))
        {
            Debug.LogWarning("AKNews: skipped an announcement without Id or Image");
            return null;
        }
        try
        {
            byte[] bytes = fmp.DownloadImage(image);
            if (bytes == null || bytes.Length == 0)
                throw new IOException("no image data");
            string filename = Path.Combine(imageFolder, SafeName(id));
            File.WriteAllBytes(filename, bytes);
            return new Article(id, Text(item, "Url"), filename);
        }
        catch (Exception ex)
        {
            Debug.LogWarning("AKNews: skipped article " + id + ": " + ex.GetBaseException().Message);
            return null;
        }
    }

    static string Text(IDictionary item, string key)
    {
        return item.Contains(key) && item[key] != null ? item[key].ToString() : null;
    }

    /// <summary>
    /// Keeps letters, digits, '-' and '_', so the name stays inside its folder.
    /// </summary>
    static string SafeName(string name)
    {
        var safe = new StringBuilder();
        foreach (char c in name ?? string.Empty)
            safe.Append(char.IsLetterOrDigit(c) || c == '-' || c == '_' ? c : '_');
        return safe.Length > 0 ? safe.ToString() : "_";
    }

    public class Article
    {
        readonly string imageFilename;

        internal Article(string id, string url, string imageFilename)
        {
            Id = id;
            Url = url;
            this.imageFilename = imageFilename;
        }

        public string Id { get; private set; }

        /// <summary>
        /// The page the article opens.
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// Full path of the saved image.
        /// </summary>
        public string GetImageFilename()
        {
            return imageFilename;
        }

        /// <summary>
        /// Kept in PlayerPrefs, so it survives a restart. Main thread only.
        /// </summary>
        public bool IsDisplayed
        {
            get { return PlayerPrefs.GetInt("AKNews.Displayed." + Id, 0) != 0; }
            set
            {
                PlayerPrefs.SetInt("AKNews.Displayed." + Id, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
    }
}
