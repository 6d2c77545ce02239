/*
 * Checks an email address and API key against the remote account endpoint and maps the outcome to
 * Authenticated, Unauthenticated or Unreachable. It takes the shared Client singleton, sets this
 * call's key on it, requests the account and compares the returned email with the given one after
 * trimming both, ignoring case under the current culture.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using System;
using System.Net;

namespace BRAROZO.Payroll.Migration.Products.Teltatro
{

    public class Authenticator : IDisposable
    {
        public AuthenticateResponse Authenticate(string emailAddress, string apiKey, bool sourceCanUpgradetoLive)
        {
            Models.Account account = null;
            var response = default(Response);

            // Client.Instance returns the one shared Client, and its Dispose is empty, so this
            // using block does not tear down the HttpClient.
            using (var client = Client.Instance(apiKey, sourceCanUpgradetoLive))
            {
                // The shared HttpClient keeps the key it was built with, so it is rebuilt here to
                // send this call's key.
                client.UpdateAPIKey(apiKey);
                try
                {
                    response = client.GetResponse(new Models.Account());
                    if (response.IsValid)
                    {
                        account = response.Extract<Models.Account>();
                    }
                }
                catch (Exception)
                {
                    // Any exception, whether a network failure or a failing Extract, is reported
                    // as Unreachable rather than thrown to the caller.
                    return AuthenticateResponse.Unreachable;
                }
            }

            if (account != null && emailAddress.Trim().Equals(account.EmailAddress.Trim(), StringComparison.CurrentCultureIgnoreCase))
            {
                return AuthenticateResponse.Authenticated;
            }
            else if (account != null && !emailAddress.Trim().Equals(account.EmailAddress.Trim(), StringComparison.CurrentCultureIgnoreCase))
            {
                return AuthenticateResponse.Unauthenticated; //If email does not match but API Key does. 
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                return AuthenticateResponse.Unauthenticated;
            }
            else
            {
                // Any other status, such as 500, counts as Unreachable.
                return AuthenticateResponse.Unreachable;
            }
        }

        public void Dispose()
        {

        }
    }
}
