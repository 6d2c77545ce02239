/*
 * Collects the company's RTI contact details and its gateway sender/login details from up to three
 * sources, in priority order. The first is the company datafile's InternetSettings. The second is
 * the T2Data office record, which supplies sender details only. The third is the P2Admin
 * InternetSettings. Two flags track which group has already been filled, and each later source
 * writes only the groups still missing. Passwords are decoded with Utils.B64_Decode, and numeric
 * sender types are mapped to names by BMSSenderTypeToString. The overall result comes from the
 * P2Admin step alone.
 */
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.GarnoTec.Extensions;
using System.Data.Common;

namespace BRAROZO.Payroll.Migration.Products.GarnoTec.Services;

public partial class SourceService
{
    /// <summary>
    /// Priority : 
    /// 1) Override settings in the GarnoTec company configuration : [InternetSettings] table.
    /// 2) The settings in the BrarozoP2IGLged datatabase may have been updated correctly in post migration Update Facility 
    /// 'Update BRAROZO PAYE Co. Ref. and Agent Details with Org Branch Data' so use them for the BrarozoP2IGLged settings.
    /// </summary>
    private bool GetRTIDetails(CommonCompany commonCompany)
    {
        // The flags are reset so that values left over from an earlier company do not stop this
        // company's lookups.
        _RTIcontactDetailsLoaded = false;
        _RTIsenderDetailsLoaded = false;

        string sqlCommand =
           $@"SELECT TOP 1 [InternetSettings].[UseForSubmission],
                    [InternetSettings].[Forename],
                    [InternetSettings].[Surname],
                    [InternetSettings].[EmailAddress],
                    [InternetSettings].[PhoneNo],
                    [InternetSettings].[OverrideGatewayLogin],
                    [InternetSettings].[OverrideSenderID],
                    [InternetSettings].[OverridePassword],
                    [InternetSettings].[OverrideSenderType]
                   FROM [InternetSettings]";

        // By default we want to override this value in all cases so set IROSInBound to override attributes set to create an RTI Xml.
        commonCompany.IROSInBound = true;

        // The datafile result is ignored, and so is the T2Data result on the next line.
        PopulateItems(commonCompany, sqlCommand, commonCompany.IsSQL, PopulateDatafileRTIDetails);

        PopulateT2DataRTIDetails(commonCompany);
        return PopulateP2AdminRTIDetails(commonCompany);
    }

    private bool PopulateDatafileRTIDetails(CommonCompany commonCompany, DbDataReader dataReader)
    {
        // Contact details are taken only when UseForSubmission is true, so a row with the flag off
        // leaves the contact group to later sources.
        if (dataReader.Read("UseForSubmission", false))
        {
            commonCompany.IROSContact.Forename = dataReader.Read<string>("Forename");
            commonCompany.IROSContact.Surname = dataReader.Read<string>("Surname");
            commonCompany.IROSContact.Email = dataReader.Read<string>("EmailAddress");
            commonCompany.IROSContact.Telephone = dataReader.Read<string>("PhoneNo");
            _RTIcontactDetailsLoaded = true;
        }
        // The sender is overridden only when OverrideGatewayLogin is true. The same row can fill
        // the contact group, the sender group, both or neither.
        if (dataReader.Read("OverrideGatewayLogin", false))
        {
            commonCompany.IROSLogon.Username = dataReader.Read<string>("OverrideSenderID");
            commonCompany.IROSLogon.Password = Utils.B64_Decode(dataReader.Read<string>("OverridePassword"));
            commonCompany.IROSSender = BMSSenderTypeToString(dataReader.Read("OverrideSenderType", 0));
            _RTIsenderDetailsLoaded = true;
        }
        return true;
    }

    private bool PopulateT2DataRTIDetails(CommonCompany commonCompany)
    {
        DbConnection dataReaderConnection = default;
        DbDataReader t2dataDataReader = default;
        try
        {
            // For a non-SQL T2Data, the database is the company configuration location and the
            // credentials stay empty. The SQL branch replaces all five values from _t2s.
            string database = _configuration.CompanyConfigLocation;
            string userName = string.Empty;
            string password = string.Empty;
            string server = string.Empty;
            string port = string.Empty;

            if (_isSQLT2Data)
            {
                database = _t2s.DatabaseName;
                userName = _t2s.LoginName;
                password = _t2s.LoginPassword;
                server = _t2s.ServerName;
                port = _t2s.PortNumber;
            }

            // T2Data is opened only when the sender group is still empty; otherwise the method
            // returns true without connecting.
            if (!_RTIsenderDetailsLoaded && OpenConnection(ref dataReaderConnection, database, _isSQLT2Data, userName, password, server, port, false))
            {

                // The company id is matched against DataID to find the client whose office holds
                // the HMRC login.
                string sqlCommandPayFileAddress = $@"SELECT [tblPayFileAddress].[ClientID] FROM [tblPayFileAddress] WHERE [tblPayFileAddress].[DataID] = {commonCompany.Id}";
                if (dataReaderConnection.OpenReader(ref t2dataDataReader, sqlCommandPayFileAddress, _isSQLT2Data, true))
                {
                    // A null ClientID reads as 0, and the office query then runs with client 0.
                    int clientID = t2dataDataReader.Read("ClientID", 0);

                    //GarnoTec, mapping to T2Data version 4.  Earlier than this and we won't populate the sender data.
                    //This is a sub query as earlier versions of T2Data didn't have the link from tblClient to tblOffice.
                    sqlCommandPayFileAddress =
                            $@"SELECT TOP 1 [tblOffice].[HMRC_Login_Override],
                            [tblOffice].[SenderID],
                            [tblOffice].[Password],
                            [tblOffice].[SenderType]
                            FROM [tblOffice]
                            INNER JOIN [tblClient] ON [tblOffice].[OfficeID] = [tblClient].[OfficeID]
                            WHERE [tblClient].[ClientID] = {clientID}";
                    // The same reader variable is reopened for the office query. Sender details
                    // are copied only when that office has HMRC_Login_Override set.
                    if (dataReaderConnection.OpenReader(ref t2dataDataReader, sqlCommandPayFileAddress, _isSQLT2Data, true) &&
                        t2dataDataReader.Read("HMRC_Login_Override", false))
                    {
                        commonCompany.IROSLogon.Username = t2dataDataReader.Read<string>("SenderID");
                        commonCompany.IROSLogon.Password = Utils.B64_Decode(t2dataDataReader.Read<string>("Password"));
                        commonCompany.IROSSender = BMSSenderTypeToString(t2dataDataReader.Read("SenderType", 0));
                        _RTIsenderDetailsLoaded = true;
                    }
                }
            }
        }
        catch
        {
            // Any exception during connection, query or read is swallowed and reported only as
            // false. The finally block still closes whatever was opened.
            return false;
        }
        finally
        {
            // The reader is closed before its connection, and each only if it was assigned.
            if (t2dataDataReader is not null) { t2dataDataReader.CloseReader(); }
            if (dataReaderConnection is not null) { dataReaderConnection.CloseConnection(); }
        }
        return true;
    }

    private bool PopulateP2AdminRTIDetails(CommonCompany commonCompany)
    {
        DbConnection dataReaderConnection = default;
        DbDataReader p2AdminDataReader = default;
        try
        {
            string database = string.Empty;
            string userName = string.Empty;
            string password = string.Empty;
            string server = string.Empty;
            string port = string.Empty;

            // A SQL P2Admin uses the P2 database name with the same _t2s server and login.
            // Otherwise the database comes from the "P2ADMIN" entry of AdditionalDatabases, with
            // empty credentials.
            if (_isSQLP2Admin)
            {
                database = _t2s.P2DatabaseName;
                userName = _t2s.LoginName;
                password = _t2s.LoginPassword;
                server = _t2s.ServerName;
                port = _t2s.PortNumber;
            }
            else
            {
                database = _configuration.AdditionalDatabases["P2ADMIN"];
            }
            // Original code was !_RTIcontactDetailsLoaded only, but if there is no contact details then check sender details as well.
            if (!_RTIcontactDetailsLoaded || !_RTIsenderDetailsLoaded)
            {
                if (OpenConnection(ref dataReaderConnection, database, _isSQLP2Admin, userName, password, server, port, false))
                {
                    string sqlCommandPayFileAddress =
                    $@"SELECT TOP 1 [InternetSettings].[Forename],
                        [InternetSettings].[Surname],
                        [InternetSettings].[EmailAddress],
                        [InternetSettings].[PhoneNo],
                        [InternetSettings].[SenderID],
                        [InternetSettings].[Password],
                        [InternetSettings].[SenderType]
                        FROM [InternetSettings]";
                    if (dataReaderConnection.OpenReader(ref p2AdminDataReader, sqlCommandPayFileAddress, _isSQLP2Admin, true))
                    {
                        // Each group is written only if no earlier source filled it. For example,
                        // a datafile that supplied contact details but no sender override gets
                        // only its sender details from here.
                        if (!_RTIcontactDetailsLoaded)
                        {
                            commonCompany.IROSContact.Forename = p2AdminDataReader.Read<string>("Forename");
                            commonCompany.IROSContact.Surname = p2AdminDataReader.Read<string>("Surname");
                            commonCompany.IROSContact.Email = p2AdminDataReader.Read<string>("EmailAddress");
                            commonCompany.IROSContact.Telephone = p2AdminDataReader.Read<string>("PhoneNo");
                            _RTIcontactDetailsLoaded = true;
                        }
                        if (!_RTIsenderDetailsLoaded)
                        {
                            commonCompany.IROSLogon.Username = p2AdminDataReader.Read<string>("SenderID");
                            commonCompany.IROSLogon.Password = Utils.B64_Decode(p2AdminDataReader.Read<string>("Password"));
                            commonCompany.IROSSender = BMSSenderTypeToString(p2AdminDataReader.Read("SenderType", 0));
                            _RTIsenderDetailsLoaded = true;
                        }
                    }
                }
            }
        }
        catch
        {
            // A false here becomes the return value of GetRTIDetails.
            return false;
        }
        finally
        {
            if (p2AdminDataReader is not null) { p2AdminDataReader.CloseReader(); }
            if (dataReaderConnection is not null) { dataReaderConnection.CloseConnection(); }
        }
        return true;
    }

    private string BMSSenderTypeToString(int senderType)
    {
        // Codes 2, 3 and 4 get their own names; any other code becomes "Other", including 0, the
        // fallback when SenderType is null.
        return senderType switch
        {
            2 => "Employer",
            3 => "Agent",
            4 => "Bureau",
            _ => "Other",
        };
    }
}
