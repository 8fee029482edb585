/*
 * News viewer that shows one article image at a time from SharedConfig.news. It starts at a random
 * article, or at the next unread one, and offers next, previous and open-link actions. Each
 * article shown is marked as displayed, the news indicators on the menu and parent splash are
 * refreshed, and a view event is logged. Shortly after the first article, every article image is
 * loaded into a cache keyed by filename, and later displays use that cache instead of reading the
 * file. All loaded textures are destroyed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewsSceneController : MonoBehaviour
{
    public GameObject prevButton;
    public GameObject nextButton;
    public GameObject image;
    public tk2dTextMesh text;
    private IList<AKNews.Article> articles = new List<AKNews.Article>();
    private int index;
    private Texture2D currentTexture;
    private MenuController menu;
    private ParentSplashController parentSplash;
    private Dictionary<string, Texture> images = new Dictionary<string, Texture>();

    void Start()
    {        
        // Either of these may be absent from the scene; both are null-checked before use.
        menu = FindObjectOfType(typeof(MenuController)) as MenuController;
        parentSplash = FindObjectOfType(typeof(ParentSplashController)) as ParentSplashController;

        // System.Random.Next(0, 0) returns 0, so an empty article list gives index 0, and
        // ShowArticle then shows nothing.
        System.Random rand = new System.Random((int)Time.realtimeSinceStartup);
        index = rand.Next(0, SharedConfig.news.Articles.Count);
        if (SharedConfig.news.HasUnreadNews)
        {
            bool loop = true;
            // Steps forward in a circle from the random start to the first article not yet
            // displayed. With 4 articles and a start of 3, the next one checked is 0. The loop
            // ends only when such an article exists.
            while (loop)
            {
                if (SharedConfig.news.Articles[index].IsDisplayed)
                {
                    index = (index + 1) % SharedConfig.news.Articles.Count;
                }
                else
                {
                    loop = false;
                }
            }
        }
        ShowArticle(true, index);        
    }

    public void ShowArticle(bool start, int ind)
    {
        articles = SharedConfig.news.Articles;

        if (articles.Count > 0)
        {
            if (currentTexture != null)
            {
                // Frees the texture that was loaded straight from file for the previous article;
                // cached textures are left for OnDestroy.
                Destroy(currentTexture);
            }

            if(articles.Count == 1)
            {
                HideButtons();
            }

            articles[ind].IsDisplayed = true;

            if (menu)
            {
                menu.UpdateNewsIndicator();
            }

            if (parentSplash)
            {
                parentSplash.UpdateNewsIndicator();
            }

            string filename = articles[ind].GetImageFilename();
            if (images.Count > 0 && images.ContainsKey(filename))
            {
                image.renderer.material.mainTexture = images[filename];
            }
            else
            {
                byte[] fileData = System.IO.File.ReadAllBytes(filename);
                currentTexture = new Texture2D(4, 4, TextureFormat.DXT5, false);
                // LoadImage replaces the 4×4 placeholder size with the decoded image's own size.
                currentTexture.LoadImage(fileData);
                image.renderer.material.mainTexture = currentTexture;
            }
            SharedConfig.Instance.FMP.LogEvent("News", new string[] { articles[ind].Url });
        }

        if (start)
            StartCoroutine(StartUpdateImages(0.1f));
    }

    public void OnNext()
    {       
        if (articles.Count > 0)
        {           
            // index keeps growing and is wrapped only where it is used, so the same modulo in
            // OnUrl picks the article on screen.
            index = index + 1;
            ShowArticle(false, index % articles.Count);
        }
    }

    public void OnPrev()
    {
        if (articles.Count > 0)
        {
            // Adding Count before the modulo keeps the value non-negative. With 4 articles and
            // index 0, index becomes 3 and article 3 is shown.
            index = index - 1 + articles.Count;
            ShowArticle(false, index % articles.Count);
        }
    }

    public void OnUrl()
    {
        if (articles.Count > 0)
        {
            Application.OpenURL(articles[index % articles.Count].Url);
            SharedConfig.Instance.FMP.LogView(new string[] { "OpenNews", articles[index % articles.Count].Url });
        }
    }

    public void CloseSplash()
    {
        // The splash root is the parent, so the whole splash is removed, not just this child.
        Destroy(transform.parent.gameObject);
    }

    private void HideButtons()
    {
        prevButton.OnOff(false);
        nextButton.OnOff(false);
    }

    private IEnumerator StartUpdateImages(float time)
    {
        yield return new WaitForSeconds(time);
        UpdateImages();
    }

    private void UpdateImages()
    {
        for (int i = 0; i < SharedConfig.news.Articles.Count; i++)
        {
            string filename = SharedConfig.news.Articles[i].GetImageFilename();
            byte[] filedata = System.IO.File.ReadAllBytes(filename);
            Texture2D texture = new Texture2D(4, 4, TextureFormat.DXT5, false);
            texture.LoadImage(filedata);
            // Only the first texture for each filename is kept; a duplicate for a shared image is
            // destroyed at once.
            if (!images.ContainsKey(filename))
                images.Add(filename, texture);
            else
                Destroy(texture);
        }       
    }

    void OnDestroy()
    {
        if (currentTexture != null)
        {
            Destroy(currentTexture);
        }
        foreach (KeyValuePair<string, Texture> pair in images)
        {
            if (pair.Value != null)
            {
                Destroy(pair.Value);
            }
        }
    }
}
