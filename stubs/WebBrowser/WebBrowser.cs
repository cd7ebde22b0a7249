// Stand-in for a browser engine (a renderer, not rebuilt here): Mono's WebBrowser has no HTML
// engine on this machine. Built as the assembly mono-webkit, which Mono loads when
// MONO_BROWSER_ENGINE=webkit. It loads a file: URL, runs the page's scripts with Jint, raises
// LoadFinished and answers IDocument.InvokeScript; every other member answers a default. Nothing
// is drawn.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text.RegularExpressions;
using Jint;
using Mono.WebBrowser;

namespace Mono.WebKit
{
    /// <summary>
    /// The type Mono creates. Its proxy attribute hands Mono a proxy that answers IWebBrowser and
    /// the interfaces it gives out.
    /// </summary>
    [Engine]
    public class WebBrowser : ContextBoundObject
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    class EngineAttribute : ProxyAttribute
    {
        public override MarshalByRefObject CreateInstance(Type serverType)
        {
            return (MarshalByRefObject)new Answer(serverType, new Page()).GetTransparentProxy();
        }
    }

    /// <summary>
    /// The loaded page's script engine and the LoadFinished handlers, shared by the proxies of one
    /// browser.
    /// </summary>
    class Page
    {
        public Jint.Engine m_cScript;
        public Delegate m_cLoadFinished;
    }

    /// <summary>
    /// Answers every call: interface results are further proxies, bool is true, other values are
    /// their defaults.
    /// </summary>
    class Answer : RealProxy, IRemotingTypeInfo
    {
        readonly Page m_cPage;

        public Answer(Type type, Page cPage) : base(type)
        {
            m_cPage = cPage;
        }

        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o)
        {
            return true;
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage cCall = (IMethodCallMessage)msg;
            if (msg is IConstructionCallMessage)
                return (IMessage)Activator.CreateInstance(typeof(IMessage).Assembly.GetType("System.Runtime.Remoting.Messaging.ConstructionResponse"),
                    BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { GetTransparentProxy(), null, cCall }, null);
            Type cResultType = ((MethodInfo)cCall.MethodBase).ReturnType;
            object cResult = null;
            if (cCall.MethodName == "add_LoadFinished")
                m_cPage.m_cLoadFinished = Delegate.Combine(m_cPage.m_cLoadFinished, (Delegate)cCall.Args[0]);
            else if (cCall.MethodName == "Go" && cCall.ArgCount == 1 && cCall.Args[0] is string)
                Load((string)cCall.Args[0]);
            else if (cCall.MethodName == "InvokeScript")
                cResult = m_cPage.m_cScript.Evaluate((string)cCall.Args[0]).ToString();
            else if (cResultType.IsInterface)
                cResult = new Answer(cResultType, m_cPage).GetTransparentProxy();
            else if (cResultType == typeof(bool))
                cResult = true;
            else if (cResultType.IsValueType && cResultType != typeof(void))
                cResult = Activator.CreateInstance(cResultType);
            return new ReturnMessage(cResult, null, 0, cCall.LogicalCallContext, cCall);
        }

        /// <summary>
        /// Runs the scripts of the page at a file: URL, with location set from the URL, then
        /// raises LoadFinished.
        /// </summary>
        void Load(string csUrl)
        {
            Uri cUri = new Uri(csUrl);
            Jint.Engine cScript = new Jint.Engine();
            cScript.SetValue("window", cScript.Global);
            cScript.SetValue("location", new Location { href = csUrl, search = cUri.Query, pathname = cUri.AbsolutePath });
            foreach (Match cTag in Regex.Matches(File.ReadAllText(cUri.LocalPath), @"<script[^>]*>([\s\S]*?)</script>", RegexOptions.IgnoreCase))
                cScript.Execute(cTag.Groups[1].Value);
            m_cPage.m_cScript = cScript;
            if (m_cPage.m_cLoadFinished != null)
                m_cPage.m_cLoadFinished.DynamicInvoke(GetTransparentProxy(), new LoadFinishedEventArgs(csUrl));
        }
    }

    /// <summary>
    /// The page's location object.
    /// </summary>
    public class Location
    {
        public string href { get; set; }
        public string search { get; set; }
        public string pathname { get; set; }
    }
}
