/*
 * Defines the vocabulary for talking to the mail server. DeliveryResult lists the per-recipient
 * outcome codes. A set of plain structs carries account, job, log, form and import data.
 * ServerCommands holds the request names and reply texts exchanged as strings, plus privilege
 * levels, numeric status codes with their texts, and delivery modes. The enum and the integer
 * status constants share the numbers 0 to 10, so either form can be cast to the other. Most struct
 * fields are strings, so callers parse counts, dates and codes themselves.
 */
using System;
using System.Linq;

namespace LanviRia.Classes
{
    /// <summary>
    /// The numbers 0 to 10 match the RD_STATUS_ integer constants in ServerCommands one for one, so
    /// casting an int status to this enum keeps its meaning. An int outside that range still casts
    /// but matches no named member.
    /// </summary>
    public enum DeliveryResult
    {
        /// <summary>
        /// Status code indicating SUCCESS
        /// </summary>
        STATUS_SUCCESS = 0,
        /// <summary>
        /// Status code indicating mailbox full
        /// </summary>
        STATUS_MAILBOXFULL = 1,
        /// <summary>
        /// Status code indicating host unknown
        /// </summary>
        STATUS_HOSTUNKNOWN = 2,
        /// <summary>
        /// Status code indicating user unknown
        /// </summary>
        STATUS_USERUNKNOWN = 3,
        /// <summary>
        /// Status code indicating Relay Denied Error
        /// </summary>
        STATUS_RELAYDENIED = 4,
        /// <summary>
        /// Status code indicating Unknown error
        /// </summary>
        STATUS_ERRORUNKNOWN = 5,
        /// <summary>
        /// Status code indicating Do not email
        /// </summary>
        STATUS_DO_NOT_EMAIL = 6,
        /// <summary>
        /// Status code indicating Invalid Address
        /// </summary>
        STATUS_INVALID_ADDRESS = 7,
        /// <summary>
        /// User complained
        /// </summary>
        STATUS_COMPLAINT = 8,
        /// <summary>
        /// User requested removal
        /// </summary>
        STATUS_REMOVAL = 9,
        /// <summary>
        /// Timeout
        /// </summary>
        STATUS_TIMEOUT = 10,
    };

    /// <summary>
    /// The only struct here whose credit figures and size limit are integers, so they can be used
    /// in arithmetic directly.
    /// </summary>
    public struct AccountStatus
    {
        public int TotalEmailCredits;
        public int EmailCreditsLeft;
        public int EmailCreditsUsed;
        public int MaximumEmailSize;
    }

    /// <summary>
    /// Every count is a string, so totals must be parsed before adding or comparing them. JobID
    /// names the job the figures belong to.
    /// </summary>
    public struct JobStatistics
    {
        public String TotalRecipients;
        public String Success;
        public String UserUnknown;
        public String HostUnknown;
        public String RelayDenied;
        public String OtherError;
        public String DoNotEmail;
        public String Timeout;
        public String JobID;
    };

    /// <summary>
    /// Summary of one job. RecipientCount and SubmitDate are text and must be parsed by the caller.
    /// </summary>
    public struct JobInformation
    {
        public String RecipientCount;
        public String Status;
        public String From;
        public String SubmitDate;
        public String FromIP;
        public String MailingName;
        public String JobID;
        public String Subject;
    };

    /// <summary>
    /// One delivery outcome per address.
    /// </summary>
    public struct DeliveryLogItem
    {
        public String EmailAddress;
        /// <summary>
        /// A string field that shares its name with the DeliveryResult enum but not its type, so it
        /// must be converted before comparing it with enum members.
        /// </summary>
        public String DeliveryResult;
        public String ResultExplanation;
        public String TimeDate;
    };
    /// <summary>
    /// One tracking event per address. Type and TimeDate are free text.
    /// </summary>
    public struct TrackingLogItem
    {
        public String EmailAddress;
        public String Type;
        public String TimeDate;
    };
    /// <summary>
    /// Same shape as TrackingLogItem, plus a JobID.
    /// </summary>
    public struct DoNotEmailListItem
    {
        public String EmailAddress;
        public String Type;
        public String TimeDate;
        public String JobID;
    };

    /// <summary>
    /// ResultCode is text, unlike the integer RD_STATUS_ codes.
    /// </summary>
    public struct TestMessageResult
    {
        public String ResultCode;
        public String ResultExplanation;
    };

    /// <summary>
    /// Rating is a string and needs parsing before any numeric comparison.
    /// </summary>
    public struct SpamCheckResult
    {
        public String Description;
        public String Rating;
    }

    /// <summary>
    /// ResponseCount and NewSignUpCount are text, and FormFields is a single string.
    /// </summary>
    public struct FormInformation
    {
        public String ID;
        public String FormName;
        public String Heading;
        public String ResponseCount;
        public String Category;
        public String NewSignUpCount;
        public String FormFields;
    }

    /// <summary>
    /// All fields, including the IDs and SubmissionTime, are strings.
    /// </summary>
    public struct FormSubmission
    {
        public String ID;
        public String Form_ID;
        public String SubmissionTime;
        public String IP;
        public String Referrer;
        public String Email;
        public String Contact_ID;
    }

    /// <summary>
    /// RecordCount and ImportFileCategoryID are integers, unlike most struct fields in this file.
    /// </summary>
    public struct ContactImportResult
    {
        public String Message;
        public Int32 RecordCount;
        public Int32 ImportFileCategoryID;
    }

    /// <summary>
    /// Holds only constants: request and reply strings, privilege levels, numeric status codes with
    /// texts, and delivery modes. The privilege levels are the strings "0" to "4", while the status
    /// codes and delivery modes are ints, so the two groups cannot be compared with each other
    /// without conversion. Description texts exist for status codes 0 to 7 and 10.
    /// </summary>
    public class ServerCommands
    {
        /// <summary>
        /// Return Data for creating a trial account, account creation failed
        /// </summary>
        public const String RD_CREATETRIALFAILED = "Trial Account Creation Failed";
        /// <summary>
        /// Return Data for creating a trial accountm, account was successfully created
        /// </summary>
        public const String RD_TRIAL_CREATED = "Trial Account Created.";
        /// <summary>
        /// Return Data OK
        /// </summary>
        public const String RD_OK = "OK";
        /// <summary>
        /// Return Data For Login, login failed
        /// </summary>
        public const String RD_LOGIN_FAILED = "Login failed";
        /// <summary>
        /// Return Data For Login, login was successful
        /// </summary>
        public const String RD_LOGIN_OK = "Login successful";
        /// <summary>
        /// Return Data change password successfull
        /// </summary>
        public const String RD_PWD_CHANGED = "Password changed successfully";
        /// <summary>
        /// Return Data change password failed
        /// </summary>
        public const String RD_PWD_CHANGE_FAILED = "Password change failed";
        /// <summary>
        /// Return Data password retrieval failed
        /// </summary>
        public const String RD_PWD_RETRIEVAL_FAILED = "Password retrieval failed";
        /// <summary>
        /// Return Data, password retrieved
        /// </summary>
        public const String RD_PWD_RETRIEVED = "Password retrieved successfully";
        /// <summary>
        /// Return Data: report retrieval failed
        /// </summary>
        public const String RD_REPORT_RETRIEVAL_FAILED = "Report retrieval failed";
        /// <summary>
        /// Return Data: report retrieved
        /// </summary>
        public const String RD_REPORT_RETRIEVED = "Report retrieved successfully";
        /// <summary>
        /// Return Data: Email delivery failed
        /// </summary>
        public const String RD_DELIVERY_FAILED = "Email delivery failed";
        /// <summary>
        /// Return Data: email delivery successful
        /// </summary>
        public const String RD_DELIVERY_OK = "Email delivery successful";
        /// <summary>
        /// Return Data: Here are the stats
        /// </summary>
        public const String RD_HERE_ARE_THE_STATS = "Here are the Account Stats";
        /// <summary>
        /// Return Data: Failed
        /// </summary>
        public const String RD_FAILED = "Failed";

        /// <summary>
        /// Return Data: Job is Canceled
        /// </summary>
        public const String RD_JOB_CANCELED = "JobCanceled";

        /// <summary>
        /// Return Data: Job is Paused
        /// </summary>
        public const String RD_JOB_PAUSED = "JobPaused";

        /// <summary>
        /// Return Data: Here are new subscribers
        /// </summary>
        public const String RD_NEW_SUBSCRIBERS = "HereAreNewSubscribers";

        /// <summary>
        /// Return Data: No new subscribers
        /// </summary>
        public const String RD_NO_NEW_SUBSCRIBERS = "NoNewSubscribers";

        /// <summary>
        /// Return Spam Check Results
        /// </summary>
        public const String RD_SPAM_TRIGGER_REPORT = "SpamTriggerReport";

        /// <summary>
        /// Failure counterpart to RD_SPAM_TRIGGER_REPORT, separate from the generic RD_FAILED text.
        /// </summary>
        public const String RD_SPAM_TRIGGER_FAILED = "SpamTriggerFailed";

        /// <summary>
        /// Paired by name with the RD_TEST_MESSAGE_STATUS request below.
        /// </summary>
        public const String RD_TEST_MESSAGE_STATUS_RESULT = "TestMessageStatusResult";

        /// <summary>
        /// Paired by name with the RD_UPGRADE_ACCOUNT request below.
        /// </summary>
        public const String RD_UPGRADE_ACCOUNT_RESULT = "UpgradeAccountResult";

        /// <summary>
        /// From here on most operations come in pairs: a request value and the same text with Ok
        /// appended for its reply. Editing one value without the other breaks the pairing.
        /// </summary>
        public const String RD_NOTIFY_MAILING_FINISHED = "RDNotifyMailingFinished";
        public const String RD_NOTIFY_MAILING_FINISHED_OK = "RDNotifyMailingFinishedOk";

        /// <summary>
        /// Retry, pause, cancel and resume each have their own request and Ok reply, separate from
        /// RD_CANCEL_JOB and the RD_JOB_CANCELED and RD_JOB_PAUSED replies above.
        /// </summary>
        public const String RD_RETRY_MAILING = "RDRetryMailing";
        public const String RD_RETRY_MAILING_OK = "RDRetryMailingOk";

        public const String RD_PAUSE_MAILING = "RDPauseMailing";
        public const String RD_PAUSE_MAILING_OK = "RDPauseMailingOk";

        public const String RD_CANCEL_MAILING = "RDCancelMailing";
        public const String RD_CANCEL_MAILING_OK = "RDCancelMailingOk";

        public const String RD_RESUME_MAILING = "RDResumeMailing";
        public const String RD_RESUME_MAILING_OK = "RDResumeMailingOk";

        /// <summary>
        /// Import request and its Ok reply, built the same way as the mailing pairs.
        /// </summary>
        public const String RD_IMPORT_CONTACTS = "RDImportContacts";
        public const String RD_IMPORT_CONTACTS_OK = "RDImportContactsOk";

        /// <summary>
        /// The reply value RDTokenCreated does not use the Ok suffix, so code that derives replies
        /// by appending Ok does not fit this pair.
        /// </summary>
        public const String RD_CREATE_LOGIN_TOKEN = "RDCreateToken";
        public const String RD_TOKEN_CREATED = "RDTokenCreated";

        /// <summary>
        /// Request and reply differ in wording, RDGetListOfJobs against RDListOfJobs, rather than
        /// by a suffix.
        /// </summary>
        public const String RD_GET_LIST_OF_JOBS = "RDGetListOfJobs";
        public const String RD_LIST_OF_JOBS = "RDListOfJobs";

        /// <summary>
        /// Server Command: create a trial account
        /// </summary>
        public const String RD_CREATE_TRIAL = "CreateTrial";
        /// <summary>
        /// Server Command: retrieve password
        /// </summary>
        public const String RD_RETRIEVE_PWD = "RetrievePwd";
        /// <summary>
        /// Server Command: change password
        /// </summary>
        public const String RD_CHANGE_PWD = "ChangePwd";
        /// <summary>
        /// Server Command: Retrieve Information (Account Stats)
        /// </summary>
        public const String RD_RETRIEVE_INFO = "RetrieveInfo";
        /// <summary>
        /// Server Command: retrieve report for given id
        /// </summary>
        public const String RD_RETRIEVE_REPORT = "RetrieveReport";
        /// <summary>
        /// Server Command: Send emails
        /// </summary>
        public const String RD_SEND_MAILS = "Send";
        /// <summary>
        /// Server Command: Cancel Job
        /// </summary>
        public const String RD_CANCEL_JOB = "CancelJob";
        /// <summary>
        /// Server commad: Use Different Server
        /// </summary>
        public const String RD_LOGIN_OK_USE_SV = "UseDiffServer";
        /// <summary>
        /// Server command: update accounts
        /// </summary>
        public const String RD_UPDATE_ACCOUNTS = "UpdateAccounts";
        /// <summary>
        /// Server command: Retrieve New Subscribers
        /// </summary>
        public const String RD_RETRIEVE_SUBSCRIBERS = "RetrieveSubscribers";
        /// <summary>
        /// Server Command : check spam triggers
        /// </summary>
        public const String RD_CHECK_SPAM_TRIGGERS = "CheckSpamTriggers";
        /// <summary>
        /// Server Command: TestMessageResult
        /// </summary>
        public const String RD_TEST_MESSAGE_STATUS = "TestMessageStatus";
        /// <summary>
        /// Server command: Upgrade Account
        /// </summary>
        public const String RD_UPGRADE_ACCOUNT = "UpgradeAccount";
        /// <summary>
        /// Server command: Retrieve user accounts
        /// </summary>
        public const String RD_RETRIEVE_USER_ACCOUNTS = "RetUserAccounts";
        /// <summary>
        /// Reply to RD_RETRIEVE_USER_ACCOUNTS; its value is a separate literal, not the request
        /// value plus Ok.
        /// </summary>
        public const String RD_RETRIEVE_USER_ACCOUNTS_RETRIEVED = "RetUserAccountOk";
        /// <summary>
        /// Server command: Retrieve do not email list
        /// </summary>
        public const String RD_RETRIEVE_DONOTEMAIL_LIST = "RetDoNotEmail";
        /// <summary>
        /// Reply to RD_RETRIEVE_DONOTEMAIL_LIST: the request value with Ok appended.
        /// </summary>
        public const String RD_RETRIEVE_DONOTEMAIL_LIST_RETRIEVED = "RetDoNotEmailOk";
        /// <summary>
        /// Server Command: execute jobs
        /// </summary>
        public const String RD_RETRIEVE_JOB_EXECUTE_TABLE = "JobExecute";
        /// <summary>
        /// Server Command: Retrieve Load value
        /// </summary>
        public const String RD_RETRIEVE_LOAD = "RetrieveLoad";

        /// <summary>
        /// Reply to RD_RETRIEVE_LOAD, which uses a Result suffix where the other pairs use Ok.
        /// </summary>
        public const String RD_RETRIEVE_LOAD_RESULT = "RetrieveLoadResult";

        /// <summary>
        /// Server command: Retrieve MACs
        /// </summary>
        public const String RD_RETRIEVE_MACS = "RTMacs";
        /// <summary>
        /// Reply to RD_RETRIEVE_MACS, formed from the request's RTMacs stem.
        /// </summary>
        public const String RD_RETRIEVE_MACS_RETRIEVED = "RTMacsROk";

        /// <summary>
        /// Server Command: Retrieve ip servers
        /// </summary>
        public const String RD_RETRIEVE_IP_SERVERS = "RTTPServers";
        /// <summary>
        /// Reply to RD_RETRIEVE_IP_SERVERS: the request value with Ok appended.
        /// </summary>
        public const String RD_RETRIEVE_IP_SERVERS_RETRIEVED = "RTTPServersOk";

        /// <summary>
        /// Server Command: Retrieve One time Upgrades
        /// </summary>
        public const String RD_RETRIEVE_ONE_TIME_UPGRADES = "RTTPOneTimeUpgrades";
        /// <summary>
        /// The reply value starts with RTT, not RTTP like the request, so it cannot be built by
        /// appending Ok to the request value. The billing and plans pairs below have the same form.
        /// </summary>
        public const String RD_RETRIEVE_ONE_TIME_UPGRADES_RETRIEVED = "RTTOneTimeUpgradesOk";

        /// <summary>
        /// Server Command: Retrieve Billing
        /// </summary>
        public const String RD_RETRIEVE_BILLING = "RTTPBilling";
        /// <summary>
        /// Reply to RD_RETRIEVE_BILLING, in the same RTT form as the one-time upgrades reply.
        /// </summary>
        public const String RD_RETRIEVE_BILLING_RETRIEVED = "RTTBillingOk";

        /// <summary>
        /// Server Command: Retrieve Plans
        /// </summary>
        public const String RD_RETRIEVE_PLANS = "RTTPPlans";
        /// <summary>
        /// Reply to RD_RETRIEVE_PLANS, in the same RTT form.
        /// </summary>
        public const String RD_RETRIEVE_PLANS_RETRIEVED = "RTTPlansOk";

        /// <summary>
        /// Both values use the JobSummary wording rather than the constant names' JobInformation.
        /// </summary>
        public const String RD_GET_JOB_INFORMATION = "RDJobSummary";
        public const String RD_GET_JOB_INFORMATION_OK = "RDJobSummaryOk";

        /// <summary>
        /// The statistics pair and the clicks-and-views pair below both follow the Ok suffix
        /// pattern.
        /// </summary>
        public const String RD_GET_JOB_STATISTICS = "RDJobStatistics";
        public const String RD_GET_JOB_STATISTICS_OK = "RDJobStatisticsOk";
        public const String RD_GET_CLICKS_VIEWS = "RDGetClicksViews";
        public const String RD_GET_CLICKS_VIEWS_OK = "RDGetClicksViewsOk";

        /// <summary>
        /// Special query request and its Ok reply.
        /// </summary>
        public const String RD_GET_SPECIAL_QUERY = "RDGetSpecialQuery";
        public const String RD_GET_SPECIAL_QUERY_OK = "RDGetSpecialQueryOk";

        /// <summary>
        /// Domain key request and its Ok reply.
        /// </summary>
        public const String RD_CREATE_DOMAIN_KEY = "RDCreateDomainKey";
        public const String RD_CREATE_DOMAIN_KEY_OK = "RDCreateDomainKeyOk";

        public const String RD_RETRIEVE_DELIVERY_STATUS = "RDDeliveryStatusOk";
        public const String RD_RETRIEVE_DOES_JOB_EXIST = "RDDoesJobExist";

        /// <summary>
        /// Request and reply differ in wording, RDRetrieveForms against RDListOfForms, as does the
        /// form submissions pair below.
        /// </summary>
        public const String RD_RETRIEVE_FORMS = "RDRetrieveForms";
        public const String RD_LIST_OF_FORMS = "RDListOfForms";

        public const String RD_RETRIEVE_FORM_SUBMISSIONS = "RDFormSubmissions";
        public const String RD_LIST_OF_FORM_SUBMISSIONS = "RDListOfFormSubmissions";

        /// <summary>
        /// Contact lookup pair whose reply is RDContactData rather than an Ok form.
        /// </summary>
        public const String RD_RETRIEVE_CONTACT = "RDRetrieveContact";
        public const String RD_CONTACT_DATA = "RDContactData";

        /// <summary>
        /// Privilege Level for end user
        /// </summary>
        public const string RD_ENDUSER = "0";//end user
        /// <summary>
        /// Extended Privilege Level for Admin
        /// </summary>
        public const string RD_ADMIN = "1";//administrator
        /// <summary>
        /// Extended Privilege level for reseller
        /// </summary>
        public const string RD_RESELLER_ADMIN = "2";//reseller
        /// <summary>
        /// Extended privilege level for agency 
        /// </summary>
        public const string RD_AGENCY_ADMIN = "3";//agency admin
        /// <summary>
        /// Extended privilege level for agency client
        /// </summary>
        public const string RD_AGENCY_ENDUSER = "4";//agency enduser


        /// <summary>
        /// Status Code Success
        /// </summary>
        public const int RD_STATUS_SUCCESS = 0;
        /// <summary>
        /// Status Code Mailbox Full
        /// </summary>
        public const int RD_STATUS_MAILBOXFULL = 1;
        /// <summary>
        /// Status Code Host Unknown
        /// </summary>
        public const int RD_STATUS_HOSTUNKNOWN = 2;
        /// <summary>
        /// Status Code User Unknown
        /// </summary>
        public const int RD_STATUS_USERUNKNOWN = 3;
        /// <summary>
        /// Status Code: Relay Denied
        /// </summary>
        public const int RD_STATUS_RELAYDENIED = 4;
        /// <summary>
        /// Status Code: Error unknown
        /// </summary>
        public const int RD_STATUS_ERRORUNKNOWN = 5;
        /// <summary>
        /// Status Code: Do not email
        /// </summary>
        public const int RD_STATUS_DO_NOT_EMAIL = 6;
        /// <summary>
        /// Status Code: Invalid address
        /// </summary>
        public const int RD_STATUS_INVALID_ADDRESS = 7;
        /// <summary>
        /// Status Code: Subscriber Complained
        /// </summary>
        public const int RD_STATUS_COMPLAINT = 8;
        /// <summary>
        /// Status Code: Subscriber Removal
        /// </summary>
        public const int RD_STATUS_REMOVAL = 9;
        /// <summary>
        /// Status Code: Timeout
        /// </summary>
        public const int RD_STATUS_TIMEOUT = 10;
        /// <summary>
        /// Status Code Success Description
        /// </summary>
        public const string RD_STATUS_SUCCESS_DESCR = "Successfully sent";
        /// <summary>
        /// Status Code Mailbox Full Description
        /// </summary>
        public const string RD_STATUS_MAILBOXFULL_DESCR = "Mailbox full";
        /// <summary>
        /// Status Code Host Unknown Description
        /// </summary>
        public const string RD_STATUS_HOSTUNKNOWN_DESCR = "Host unknown";
        /// <summary>
        /// Status Code User Unknown Description
        /// </summary>
        public const string RD_STATUS_USERUNKNOWN_DESCR = "User unknown";
        /// <summary>
        /// Status Code Relay Denied Description
        /// </summary>
        public const string RD_STATUS_RELAYDENIED_DESCR = "Relay Denied";
        /// <summary>
        /// Status Code Unknown Error Description
        /// </summary>
        public const string RD_STATUS_ERRORUNKNOWN_DESCR = "Other Error";
        /// <summary>
        /// Status Code Do Not Email Description
        /// </summary>
        public const string RD_STATUS_DO_NOT_EMAIL_DESCR = "User has requested not to receive any email from you";
        /// <summary>
        /// Status Code Invalid Address Description
        /// </summary>
        public const string RD_STATUS_INVALID_ADDRESS_DESCR = "Invalid Email Address";
        /// <summary>
        /// Status Code Timeout Description
        /// </summary>
        public const string RD_STATUS_TIMEOUT_DESCR = "Timeout";
        /// <summary>
        /// Delivery Mode: Now
        /// </summary>
        public const int RD_DELIVERY_MODE_NOW = 0;
        /// <summary>
        /// Delivery Mode: Scheduled
        /// </summary>
        public const int RD_DELIVERY_MODE_SCHEDULE = 1;
        /// <summary>
        /// Delivery Mode: Spread Out
        /// </summary>
        public const int RD_DELIVERY_MODE_SPREAD = 2;

    };
}
