/*
 * Pairs a photo name with a photo URI through two plain get/set properties that check nothing, so
 * either value may be null.
 */
using System;
using System.Net.Mail;
using LorvoVan.Common;
using System.Security.Cryptography;
using System.Windows.Controls;

namespace BelreRio.Controls
{
    public class StationaryAlbum
    {

        private string _strPhotoName;
        private Uri _imgPhoto;

        public string StrPhotoName
        {
            get { return _strPhotoName; }
            set { _strPhotoName = value; }
        }

        public Uri ImgPhoto
        {
            get { return _imgPhoto; }
            set { _imgPhoto = value; }
        }
    }

}
