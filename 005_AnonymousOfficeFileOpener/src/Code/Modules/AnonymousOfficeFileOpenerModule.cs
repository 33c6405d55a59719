/*
 * An HTTP module that runs after authentication and stops anonymous OPTIONS requests whose user
 * agent starts with "Microsoft Office". It answers them with a 404 and ends the response.
 */
using System;
using System.Web;

namespace Ixdezo.Shared.AnonymousOfficeFileOpener.Modules
{
    public class AnonymousOfficeFileOpenerModule : IHttpModule
    {
        public void Dispose()
        {}

        public void Init(HttpApplication context)
        {
            context.PostAuthenticateRequest += context_PostAuthenticateRequest;
        }

        protected void context_PostAuthenticateRequest(object sender, EventArgs e)
        {
            var httpApplication = (HttpApplication)sender;
            var context = httpApplication.Context;

            if (!httpApplication.User.Identity.IsAuthenticated)
            {
                // The null check on UserAgent comes first, so StartsWith is never called on a
                // missing header.
                if (context.Request.HttpMethod == "OPTIONS" && context.Request.UserAgent != null && context.Request.UserAgent.StartsWith("Microsoft Office"))
                {
                    context.Response.StatusCode = 404;
                    context.Response.End();
                }
            }
        }
    }
}
