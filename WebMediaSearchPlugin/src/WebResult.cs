using System;
using SearchLibrary;
using System.Drawing;
using System.Threading;
using SearchLibrary.Common;

namespace WebMediaSearchPlugin
{
    /**
     * An implemenation of a searchresult for a web search. Used to store information associated with a webpage.
     */
    public class WebResult : Result
    {
        /**
         *  Delegate for event handlers that occur when a thumbnail download finishes 
         */
        public delegate void DownloadFinishedHandler();

        public string title;               //Title of the page                    
        public string description;         //The description of the page. Typically this is a short blurb of text from the page  
        public string url;                 //The url of the webpage
        public string domain;              //The domain of the webpage with preceding www. removed if applicable
        public string thumbnailURL;        //The url of image thumbnail        
        public int thumbnailHeight;        //The height of the thumbnail    
        public int thumbnailWidth;         //The width of the thumbnail 
        public int height;                 //The height of the image
        public int width;                  //The width of the image
        public string publisher;           //The name of the publisher
        public string copyright;           //The stated copyright holder
        public string referrerURL;         //The webpage the image is being displayed on
        public int filesize;               //The size of the image in bytes
        public string fileformat;          //The image format
        public string mediaType;     //Image or Video
        public int thumbLevel;            //Determines how the thumbnail is handled
                                    // - 3 -- thumbnail is downloaded as soon as its url is set
        public int dimensionArea;
        
        /**
         *  Handler that is informed when a thumbnail download finishes 
         */
        private DownloadFinishedHandler downloadFinishedHandler;
        private Thread currentDownloadThread; //The most recently started download thread. Null if no download was started
        public Image thumbnailImage = null; //The actual image of the thumbnail

        /**
         * Default constructor
         */
        public WebResult()
            : base()
        {
        }

        /**
         * Overloaded constructor
         */    
        public WebResult(string inTitle, string inDesc) : base()
        {
            title = inTitle;
            description = inDesc;
        }

        // Accessor functions
        public string getTitle()
        {
            return this.title;
        }

        public void setTitle(string inTitle)
        {
            this.title = inTitle;
        }

        public string getMediaType()
        {
            return this.mediaType;
        }

        public void setMediaType(string inType)
        {
            this.mediaType = inType;
        }
  
        public string getDescription()
        {
            return this.description;
        }

        public string getBlurb()
        {
            // Description and URL joined by a newline; a null part is concatenated as an empty
            // string.
            return description + '\n' + url;
        }

        public void setDescription(string inDesc)
        {
            this.description = inDesc;
        }

        public string getURL()
        {
            return this.url;
        }

        /// <summary>
        /// The domain is derived at once, so it stays in step with the URL; a null URL throws in
        /// determineDomain.
        /// </summary>
        public void setURL(string inURL)
        {
            this.url = inURL;
            domain = determineDomain(inURL);
        }

        public static string determineDomain(string inURL)
        {
            string webAddr = inURL;
            if (webAddr.ToLower().StartsWith("http://"))
            {
                webAddr = webAddr.Substring("http://".Length);
            }
            else if (webAddr.ToLower().StartsWith("https://"))
            {
                webAddr = webAddr.Substring("https://".Length);
            }
            if (webAddr.ToLower().StartsWith("www."))
            {
                webAddr = webAddr.Substring("www.".Length);
            }
            //Remove up to first slash to get just the domain
            int slashInd = webAddr.IndexOf("/");
            if (slashInd >= 0)
            {
                webAddr = webAddr.Substring(0, slashInd);
            }
            return webAddr;
        }

        public string getDomain()
        {
            return domain;
        }

        public void setThumbnailURL(string thumb)
        {
            this.thumbnailURL = thumb;
            // At thumb level 3 setting the URL starts a download straight away, so the URL must be
            // set after the thumb level.
            if (thumbLevel == 3)
                downloadThumbnail();
        }

        /// <summary>
        /// Text that does not parse leaves the previous value unchanged, including 0 if never set.
        /// </summary>
        public void setThumbnailWidth(string strWidth)
        {
            try
            {
                this.thumbnailWidth = int.Parse(strWidth);
            }
            catch (Exception)
            {
                //do not set, invalid width presumably
            }
        }

        public void setThumbnailHeight(string strHeight)
        {
            try
            {
                this.thumbnailHeight = int.Parse(strHeight);
            }
            catch (Exception)
            {
                //do not set, invalid height presumably
            }
        }

        public int getThumbnailWidth()
        {
            return this.thumbnailWidth;
        }

        public int getThumbnailHeight()
        {
            return this.thumbnailHeight;
        }

        public string getThumbnailURL()
        {
            return this.thumbnailURL;
        }
        
        public void setWidth(string strWidth)
        {
            try
            {
                this.width = int.Parse(strWidth);
                // Area uses whatever height is current, so it is only complete once both width and
                // height have been set; large values can overflow int silently.
                dimensionArea = width * height;
            }
            catch (Exception)
            {
                //do not set, invalid width presumably
            }
        }

        public void setHeight(string strHeight)
        {
            try
            {
                this.height = int.Parse(strHeight);
                dimensionArea = width * height;
            }
            catch (Exception)
            {
                //do not set, invalid height presumably
            }
        }

        public void setFileSize(string strSize)
        {
            try
            {
                this.filesize = int.Parse(strSize);
            }
            catch (Exception)
            {
                //do not set, invalid filesize presumably
            }
        }

        public void setPublisher(string pub)
        {
            this.publisher = pub;
        }

        public string getPublisher()
        {
            return this.publisher;
        }

        public void setCopyright(string cop)
        {
            this.copyright = cop;
        }

        public string getCopyright()
        {
            return this.copyright;
        }

        public string getReferrerURL()
        {
            return this.referrerURL;
        }

        public void setReferrerURL(string refr)
        {
            this.referrerURL = refr;
        }

        public int getWidth()
        {
            return this.width;
        }

        public int getHeight()
        {
            return this.height;
        }

        public int getFileSize()
        {
            return this.filesize;
        }

        public int getFileSizeInMB()
        {
            // Integer division truncates, so anything under 1048576 bytes reports 0 MB.
            return filesize/1024/1024;
        }

        public string getFileFormat()
        {
            return this.fileformat;
        }

        public void setFileFormat(string inFormat)
        {
            this.fileformat = inFormat;
        }

        public Point getDimensions()
        {
            return new Point(width, height);
        }

        public int getDimensionArea()
        {
            return this.dimensionArea;
        }
        
        public Image getThumbnailImage()
        {
            return this.thumbnailImage;
        }

        public void setThumbnailImage(Image inThumbnailImage)
        {
            this.thumbnailImage = inThumbnailImage;
        }

        /// <summary>
        /// Only one download per result runs at a time: a running thread is aborted before a new
        /// one starts, and the old thread reference is replaced.
        /// </summary>
        public void downloadThumbnail() 
        {
            if (currentDownloadThread != null)
            {
                currentDownloadThread.Abort();
            }
            currentDownloadThread = new Thread(new ThreadStart(downloadThumbnailInThread));
            currentDownloadThread.Start();
        }

        /// <summary>
        /// Aborts the latest thread; the reference is kept, so a later downloadThumbnail aborts it
        /// again, which has no effect on a finished thread.
        /// </summary>
        public void cancelThumbnailDownload()
        {
            if (currentDownloadThread != null)
            {
                currentDownloadThread.Abort();
            }
        }

        /// <summary>
        /// Runs on a worker thread, so the handler is called off the UI thread and the thumbnail
        /// field is written without locking.
        /// </summary>
        private void downloadThumbnailInThread()
        {
            try
            {
                // Any failure, including a null URL or a bad stream, is swallowed and leaves the
                // thumbnail as it was.
                this.thumbnailImage = Image.FromStream(Internet.getOnlineStream(this.thumbnailURL), true);
            }
            catch (Exception)
            {
                //Thumbnail stream invalid. oh well
            }
            //Inform handler that download is complete
            if (downloadFinishedHandler != null)
            {
                downloadFinishedHandler();
            }
        }

        public void setDownloadFinishedHandler(DownloadFinishedHandler inHand)
        {
            this.downloadFinishedHandler = inHand;
        }

        public void setThumbLevel(int newLevel)
        {
            thumbLevel = newLevel;
        }

        public int getThumbLevel()
        { 
            return thumbLevel; 
        }
    }
}
