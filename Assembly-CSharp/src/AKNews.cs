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
        imageFolder = Path.Combine(Path.Combine(Application.temporaryCachePath, "News"), storeName);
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
                var items = (IList)AKJson.Decode(Encoding.UTF8.GetString(data));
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
    /// Saves the image of one announcement and gives its article, or null (logged) when the image
    /// fails.
    /// </summary>
    Article SaveArticle(IDictionary item)
    {
        string id = item["Id"].ToString();
        try
        {
            string filename = Path.Combine(imageFolder, id);
            File.WriteAllBytes(filename, fmp.DownloadImage(item["Image"].ToString()));
            return new Article(id, item["Url"].ToString(), filename);
        }
        catch (Exception ex)
        {
            Debug.LogWarning("AKNews: skipped article " + id + ": " + ex.GetBaseException().Message);
            return null;
        }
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
