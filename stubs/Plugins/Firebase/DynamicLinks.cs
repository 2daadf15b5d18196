// Stand-in for Firebase Dynamic Links (Firebase.DynamicLinks): no link arrives; a short link is made here from the long one.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Firebase.DynamicLinks
{
    public static class DynamicLinks
    {
        public static event EventHandler<ReceivedDynamicLinkEventArgs> DynamicLinkReceived
        {
            add { }
            remove { }
        }

        public static Task<ShortDynamicLink> GetShortLinkAsync(DynamicLinkComponents components, DynamicLinkOptions options)
        {
            string longLink = components.LongDynamicLink;
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(longLink));
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var path = new StringBuilder();
            for (int i = 0; i < (options.PathLength == DynamicLinkPathLength.Short ? 4 : 17); i++)
            {
                path.Append(chars[hash[i] % chars.Length]);
            }
            return Task.FromResult(new ShortDynamicLink(new Uri("https://" + components.DynamicLinkDomain + "/" + path)));
        }
    }

    public class DynamicLinkComponents
    {
        public DynamicLinkComponents(Uri link, string dynamicLinkDomain)
        {
            Link = link;
            DynamicLinkDomain = dynamicLinkDomain;
        }

        internal Uri Link { get; }

        internal string DynamicLinkDomain { get; }

        public IOSParameters IOSParameters { get; set; }

        public AndroidParameters AndroidParameters { get; set; }

        internal string LongDynamicLink
        {
            get
            {
                string link = "https://" + DynamicLinkDomain + "/?link=" + Uri.EscapeDataString(Link.OriginalString);
                if (AndroidParameters != null) link += "&apn=" + Uri.EscapeDataString(AndroidParameters.PackageName);
                if (IOSParameters != null) link += "&ibi=" + Uri.EscapeDataString(IOSParameters.BundleId);
                return link;
            }
        }
    }

    public class IOSParameters
    {
        public IOSParameters(string bundleId)
        {
            BundleId = bundleId;
        }

        internal string BundleId { get; }
    }

    public class AndroidParameters
    {
        public AndroidParameters(string packageName)
        {
            PackageName = packageName;
        }

        internal string PackageName { get; }
    }

    public enum DynamicLinkPathLength
    {
        Default,
        Short
    }

    public class DynamicLinkOptions
    {
        public DynamicLinkPathLength PathLength { get; set; }
    }

    public class ShortDynamicLink
    {
        internal ShortDynamicLink(Uri url)
        {
            Url = url;
        }

        public Uri Url { get; }

        public IEnumerable<string> Warnings { get; } = new List<string>();
    }

    public class DynamicLink
    {
        public Uri Url { get; }
    }

    public class ReceivedDynamicLinkEventArgs : EventArgs
    {
        public DynamicLink ReceivedDynamicLink { get; }
    }
}
