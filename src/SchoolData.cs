/*
 * Wraps a JSON-over-HTTP service in one async method per operation, with a request class and a
 * response class for each. Every method fills a request object, serializes it with
 * Newtonsoft.Json, sets the inherited Client's base address and posts to a relative path, then
 * deserializes the reply. Search, GetSchool, Payment, AutoPayment and PaymentDetail post to the
 * central ApiUri. The rest post to a serviceUrl the caller passes in, together with the ProfileId
 * and AuthKey that a RegisterResponse carries. Most methods treat any ResponseCode other than "0"
 * as failure and throw, so callers must catch exceptions rather than inspect codes.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ZalroVel.Models;
using Newtonsoft.Json;

namespace ZalroVel
{
    public class SchoolData : BaseData
    {
        private string ApiUri = Environment.GetEnvironmentVariable("ZALROVEL_API_URI") ?? "https://api.schoolpay.example/";

        public SchoolData()
        {
        }

        /// <summary>
        /// Returns the raw deserialized list with no ResponseCode check. The only failure signals
        /// are a non-success HTTP status or a JSON error.
        /// </summary>
        public async Task<List<SchoolSearchResult>> Search(string name)
        {
            var request = new SchoolSearchRequest();

            // A null name is sent as "" rather than as a JSON null. TownSuburb, State, Country and
            // Limit keep their defaults (null strings and 0), because this method never sets them.
            request.Name = name ?? string.Empty;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            // Every method sets the base address right before its own post, so no call depends on
            // the base left by an earlier call to the other service.
            Client.BaseAddress = new Uri(ApiUri);

            HttpResponseMessage response = await Client.PostAsync("api/v1/site/find", httpContent);

            // Throws HttpRequestException on any non-2xx status. This happens before the body is
            // read, so a service message in an error body never reaches the caller.
            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<List<SchoolSearchResult>>(responseString);
        }

        /// <summary>
        /// Like Search, returns the deserialized SchoolConfig without checking ResponseCode.
        /// </summary>
        public async Task<SchoolConfig> GetSchool(string siteId)
        {
            var request = new SchoolConfigRequest();

            request.SiteId = siteId;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(ApiUri);

            HttpResponseMessage response = await Client.PostAsync("api/v1/site/config", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<SchoolConfig>(responseString);
        }

        /// <summary>
        /// Returns the whole RegisterResponse without checking ResponseCode, so a caller sees a
        /// refused registration only through that field. Its ProfileId and AuthKey are the values
        /// the later per-school methods take.
        /// </summary>
        public async Task<RegisterResponse> RegisterSchool(string serviceUrl, string siteId, string email, string password, string firstName, string lastName, string mobile)
        {
            var request = new RegisterRequest();

            request.SiteId = siteId;
            request.Email = email;
            request.Password = password;
            request.FirstName = firstName;
            request.LastName = lastName;
            request.Mobile = mobile;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            HttpResponseMessage response = await Client.PostAsync("api/v1/profile/register", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<RegisterResponse>(responseString);
        }

        /// <summary>
        /// Posts the email as the request's Username field. It returns the same RegisterResponse
        /// type as RegisterSchool and likewise leaves the ResponseCode check to the caller.
        /// </summary>
        public async Task<RegisterResponse> LoginSchool(string serviceUrl, string siteId, string email, string password)
        {
            var request = new LoginRequest();

            request.SiteId = siteId;
            request.Username = email;
            request.Password = password;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            HttpResponseMessage response = await Client.PostAsync("api/v1/profile/login", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<RegisterResponse>(responseString);
        }

        /// <summary>
        /// Lists the accounts under a profile. From this method on, each call repeats the same
        /// post-then-check sequence against the caller's serviceUrl.
        /// </summary>
        public async Task<List<Student>> StudentList(string serviceUrl, string profileId, string authKey)
        {
            var request = new StudentListRequest();

            request.ProfileId = profileId;
            request.AuthKey = authKey;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            HttpResponseMessage response = await Client.PostAsync("api/v1/account/list", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            StudentListResponse result = JsonConvert.DeserializeObject<StudentListResponse>(responseString);

            // Success needs both a 2xx status and ResponseCode exactly "0". Any other value,
            // including null when the field is missing from the JSON, throws a plain Exception
            // carrying the service's ResponseMessage.
            if (result.ResponseCode != "0")
            {
                throw new Exception(result.ResponseMessage);
            }

            // If the reply has no Accounts field, the property keeps its default and null is
            // returned, not an empty list.
            return result.Accounts;
        }

        /// <summary>
        /// Copies all eight values into one request. A null birthdate is serialized as a JSON null,
        /// and the new account comes back in the reply's Account field.
        /// </summary>
        public async Task<Student> NewStudent(string serviceUrl, string profileId, string authKey, string firstName, string lastName, string cardNumber, DateTime? birthdate, string accountNumber, string securityCode)
        {
            var request = new NewStudentRequest();

            request.ProfileId = profileId;
            request.AuthKey = authKey;
            request.CardNumber = cardNumber;
            request.BirthDate = birthdate;
            request.AccountNumber = accountNumber;
            request.SecurityCode = securityCode;
            request.FirstName = firstName;
            request.LastName = lastName;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            HttpResponseMessage response = await Client.PostAsync("api/v1/account/register", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            NewStudentResponse result = JsonConvert.DeserializeObject<NewStudentResponse>(responseString);

            if (result.ResponseCode != "0")
            {
                throw new Exception(result.ResponseMessage);
            }

            return result.Account;
        }

        /// <summary>
        /// Returns nothing. Success is signalled only by finishing without an exception.
        /// </summary>
        public async Task UnregisterStudent(string serviceUrl, string profileId, string authKey, string accountId)
        {
            var request = new UnregisterStudentRequest();

            request.ProfileId = profileId;
            request.AuthKey = authKey;
            request.AccountId = accountId;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            HttpResponseMessage response = await Client.PostAsync("api/v1/account/unregister", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            UnregisterStudentResponse result = JsonConvert.DeserializeObject<UnregisterStudentResponse>(responseString);

            if (result.ResponseCode != "0")
            {
                throw new Exception(result.ResponseMessage);
            }
        }

        /// <summary>
        /// Takes only the profile credentials, with no account id, and reports success only by not
        /// throwing.
        /// </summary>
        public async Task UnregisterSchool(string serviceUrl, string profileId, string authKey)
        {
            var request = new UnregisterSchoolRequest();

            request.ProfileId = profileId;
            request.AuthKey = authKey;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            HttpResponseMessage response = await Client.PostAsync("api/v1/profile/unregister", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            UnregisterSchoolResponse result = JsonConvert.DeserializeObject<UnregisterSchoolResponse>(responseString);

            if (result.ResponseCode != "0")
            {
                throw new Exception(result.ResponseMessage);
            }
        }

        /// <summary>
        /// Offset and fetch are passed through unchanged. There is no range check here, so zero or
        /// negative values reach the service as given.
        /// </summary>
        public async Task<List<TransactionData>> Transactions(string serviceUrl, string profileId, string authKey, string accountId, int offset, int fetch)
        {
            var request = new TransactionRequest();

            request.ProfileId = profileId;
            request.AuthKey = authKey;
            request.AccountId = accountId;
            request.Offset = offset;
            request.Fetch = fetch;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            HttpResponseMessage response = await Client.PostAsync("api/v1/transaction/list", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            TransactionResponse result = JsonConvert.DeserializeObject<TransactionResponse>(responseString);

            if (result.ResponseCode != "0")
            {
                throw new Exception(result.ResponseMessage);
            }

            return result.Transactions;
        }

        /// <summary>
        /// The amount is a decimal, so it is serialized as an exact JSON number without binary
        /// floating-point rounding. Both account ids go in the same request, and success is
        /// signalled only by not throwing.
        /// </summary>
        public async Task TransferFunds(string serviceUrl, string profileId, string authKey, string fromAccountId, string toAccountId, decimal transferAmt, string comment)
        {
            var request = new TransferRequest();

            request.ProfileId = profileId;
            request.AuthKey = authKey;
            request.FromAccountId = fromAccountId;
            request.ToAccountId = toAccountId;
            request.Comment = comment;
            request.TransferAmt = transferAmt;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            HttpResponseMessage response = await Client.PostAsync("api/v1/transfer", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            TransferResponse result = JsonConvert.DeserializeObject<TransferResponse>(responseString);

            if (result.ResponseCode != "0")
            {
                throw new Exception(result.ResponseMessage);
            }
        }

        /// <summary>
        /// The relative path ends with "/", so the post goes to ".../api/v1/notification/" under
        /// the normalized base, with that trailing slash kept.
        /// </summary>
        public async Task SetNotificationBalance(string serviceUrl, string profileId, string authKey, string accountId, decimal balanceAmt)
        {
            var request = new NotificationBalanceRequest();

            request.ProfileId = profileId;
            request.AuthKey = authKey;
            request.AccountId = accountId;
            request.BalanceAmt = balanceAmt;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            HttpResponseMessage response = await Client.PostAsync("api/v1/notification/", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            NotificationBalanceResponse result = JsonConvert.DeserializeObject<NotificationBalanceResponse>(responseString);

            if (result.ResponseCode != "0")
            {
                throw new Exception(result.ResponseMessage);
            }
        }

        /// <summary>
        /// Returns the reply's Messages list, which is null if the field is absent.
        /// </summary>
        public async Task<List<MessageData>> Messages(string serviceUrl, string profileId, string authKey, string accountId)
        {
            var request = new MessageListRequest();

            request.ProfileId = profileId;
            request.AuthKey = authKey;
            request.AccountId = accountId;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            HttpResponseMessage response = await Client.PostAsync("api/v1/message/list", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            MessageListResponse result = JsonConvert.DeserializeObject<MessageListResponse>(responseString);

            if (result.ResponseCode != "0")
            {
                throw new Exception(result.ResponseMessage);
            }

            return result.Messages;
        }

        /// <summary>
        /// Adds a message of the given numeric type to an account. The meaning of the type values
        /// is set by the service. Returns the new message's id.
        /// </summary>
        public async Task<long> AddMessage(string serviceUrl, string profileId, string authKey, string accountId, int type, string message)
        {
            var request = new AddMessageRequest();

            request.ProfileId = profileId;
            request.AuthKey = authKey;
            request.AccountId = accountId;
            request.Type = type;
            request.Message = message;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            HttpResponseMessage response = await Client.PostAsync("api/v1/message/add", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            AddMessageResponse result = JsonConvert.DeserializeObject<AddMessageResponse>(responseString);

            if (result.ResponseCode != "0")
            {
                throw new Exception(result.ResponseMessage);
            }

            // MessageId is a long that keeps its default of 0 if the reply omits it. This is the
            // id RemoveMessage takes.
            return result.MessageId;
        }

        /// <summary>
        /// Removes one message by the long id AddMessage returned, with the same credentials and
        /// account id.
        /// </summary>
        public async Task RemoveMessage(string serviceUrl, string profileId, string authKey, string accountId, long messageId)
        {
            var request = new RemoveMessageRequest();

            request.ProfileId = profileId;
            request.AuthKey = authKey;
            request.AccountId = accountId;
            request.MessageId = messageId;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            HttpResponseMessage response = await Client.PostAsync("api/v1/message/remove", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            RemoveMessageResponse result = JsonConvert.DeserializeObject<RemoveMessageResponse>(responseString);

            if (result.ResponseCode != "0")
            {
                throw new Exception(result.ResponseMessage);
            }
        }

        /// <summary>
        /// Returns ProhibitedItemData objects, while ModifyProhibitedItems takes plain int ids.
        /// </summary>
        public async Task<List<ProhibitedItemData>> ProhibitedItems(string serviceUrl, string profileId, string authKey, string accountId)
        {
            var request = new ProhibitedItemsListRequest();

            request.ProfileId = profileId;
            request.AuthKey = authKey;
            request.AccountId = accountId;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            HttpResponseMessage response = await Client.PostAsync("api/v1/prohibiteditem/list", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            ProhibitedItemsListResponse result = JsonConvert.DeserializeObject<ProhibitedItemsListResponse>(responseString);

            if (result.ResponseCode != "0")
            {
                throw new Exception(result.ResponseMessage);
            }

            return result.ProhibitedItems;
        }

        /// <summary>
        /// Sends two posts in order: first addItems to the add path, then deleteItems to the remove
        /// path. If the add fails it throws, and the remove is never sent. If the remove fails, the
        /// add has already been applied.
        /// </summary>
        public async Task ModifyProhibitedItems(string serviceUrl, string profileId, string authKey, string accountId, List<int> addItems, List<int> deleteItems)
        {
            var request = new ModifyProhibitedItemsRequest();

            request.ProfileId = profileId;
            request.AuthKey = authKey;
            request.AccountId = accountId;
            // Only the add list goes in this first request. A null list is sent as is.
            request.ProhibitedItems = addItems;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            HttpResponseMessage response = await Client.PostAsync("api/v1/prohibiteditem/add", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            ModifyProhibitedItemsResponse result = JsonConvert.DeserializeObject<ModifyProhibitedItemsResponse>(responseString);

            if (result.ResponseCode != "0")
            {
                throw new Exception(result.ResponseMessage);
            }

            // A fresh request object is built for the remove post, so the add list cannot carry
            // over into it.
            request = new ModifyProhibitedItemsRequest();

            request.ProfileId = profileId;
            request.AuthKey = authKey;
            request.AccountId = accountId;
            request.ProhibitedItems = deleteItems;

            content = JsonConvert.SerializeObject(request);

            httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            // The base address is set again before the second post, following the same pattern as
            // the first.
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            response = await Client.PostAsync("api/v1/prohibiteditem/remove", httpContent);

            response.EnsureSuccessStatusCode();

            responseString = await response.Content.ReadAsStringAsync();

            result = JsonConvert.DeserializeObject<ModifyProhibitedItemsResponse>(responseString);

            if (result.ResponseCode != "0")
            {
                throw new Exception(result.ResponseMessage);
            }
        }

        /// <summary>
        /// Sends the card details to the central ApiUri rather than a school service, with expiry
        /// month and year as strings. On ResponseCode "0" it returns the whole response, whose
        /// ReceiptNo, PaymentAmt and PaymentDateTime match the parameters SchoolPayment takes.
        /// </summary>
        public async Task<PaymentResponse> Payment(string accountNumber, string cardType, string cardName, string cardNumber, string cardCVC, string cardExpiryMonth, string cardExpiryYear, decimal paymentAmt)
        {
            var request = new PaymentRequest();

            request.AccountNumber = accountNumber;
            request.CardType = cardType;
            request.CardName = cardName;
            request.CardNumber = cardNumber;
            request.CardCVC = cardCVC;
            request.CardExpiryMonth = cardExpiryMonth;
            request.CardExpiryYear = cardExpiryYear;
            request.PaymentAmt = paymentAmt;

			string content = JsonConvert.SerializeObject(request);

			var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
			Client.BaseAddress = new Uri(ApiUri);

			HttpResponseMessage response = await Client.PostAsync("api/v1/payment", httpContent);

			response.EnsureSuccessStatusCode();

			var responseString = await response.Content.ReadAsStringAsync();

			PaymentResponse result = JsonConvert.DeserializeObject<PaymentResponse>(responseString);

			if (result.ResponseCode != "0")
			{
				throw new Exception(result.ResponseMessage);
			}

			return result;
        }

		/// <summary>
		/// Posts to the same "api/v1/payment" path as Payment but against the caller's serviceUrl,
		/// so the two calls reach different hosts.
		/// </summary>
		public async Task<SchoolPaymentResponse> SchoolPayment(string serviceUrl, string profileId, string authKey, string accountNumber, string receiptNo, decimal paymentAmt, DateTime paymentDateTime)
		{
			var request = new SchoolPaymentRequest();

			request.ProfileId = profileId;
			request.AuthKey = authKey;
			// The accountNumber argument is stored in the request's AccountId field.
			request.AccountId = accountNumber;
			request.ReceiptNo = receiptNo;
			request.PaymentAmt = paymentAmt;
			request.PaymentDateTime = paymentDateTime;

			string content = JsonConvert.SerializeObject(request);

			var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
			Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

			HttpResponseMessage response = await Client.PostAsync("api/v1/payment", httpContent);

			response.EnsureSuccessStatusCode();

			var responseString = await response.Content.ReadAsStringAsync();

			SchoolPaymentResponse result = JsonConvert.DeserializeObject<SchoolPaymentResponse>(responseString);

			if (result.ResponseCode != "0")
			{
				throw new Exception(result.ResponseMessage);
			}

			return result;
		}

		/// <summary>
		/// Sends a recurring-payment setup to the central ApiUri. A null startDate is serialized as
		/// a JSON null.
		/// </summary>
		public async Task<AutoPaymentResponse> AutoPayment(string accountId, string cardType, string cardName, string cardNumber, string cardCVC, string cardExpiryMonth, string cardExpiryYear, decimal paymentAmt, DateTime? startDate, string interval, decimal lowBalanceAmt)
		{
			var request = new AutoPaymentRequest();

			// The accountId argument is stored in the request's AccountNumber field.
			request.AccountNumber = accountId;
			request.CardType = cardType;
			request.CardName = cardName;
			request.CardNumber = cardNumber;
			request.CardCVC = cardCVC;
			request.CardExpiryMonth = cardExpiryMonth;
			request.CardExpiryYear = cardExpiryYear;
			request.PaymentAmt = paymentAmt;
			request.StartDate = startDate;
			request.Interval = interval;
			request.LowBalanceAmt = lowBalanceAmt;

			string content = JsonConvert.SerializeObject(request);

			var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
			Client.BaseAddress = new Uri(ApiUri);

			HttpResponseMessage response = await Client.PostAsync("api/v1/payment/autopayment", httpContent);

			response.EnsureSuccessStatusCode();

			var responseString = await response.Content.ReadAsStringAsync();

			AutoPaymentResponse result = JsonConvert.DeserializeObject<AutoPaymentResponse>(responseString);

			if (result.ResponseCode != "0")
			{
				throw new Exception(result.ResponseMessage);
			}

			return result;
		}

        /// <summary>
        /// Reads the plan for one account from the central ApiUri. The accountId argument goes into
        /// AccountNumber, and the whole response is returned after the ResponseCode check.
        /// </summary>
        public async Task<PaymentDetailResponse> PaymentDetail(string accountId)
        {
            var request = new PaymentDetailRequest();

            request.AccountNumber = accountId;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(ApiUri);

            HttpResponseMessage response = await Client.PostAsync("api/v1/payment/details", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            PaymentDetailResponse result = JsonConvert.DeserializeObject<PaymentDetailResponse>(responseString);

            if (result.ResponseCode != "0")
            {
                throw new Exception(result.ResponseMessage);
            }

            return result;
        }

        /// <summary>
        /// Returns the reply's Menus list. Each menu's id is the string that MenuItems and
        /// ListOrders take.
        /// </summary>
        public async Task<List<MenuData>> MenuList(string serviceUrl, string profileId, string authKey, string accountId)
        {
            var request = new MenuListRequest();

            request.ProfileId = profileId;
            request.AuthKey = authKey;
            request.AccountId = accountId;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            HttpResponseMessage response = await Client.PostAsync("api/v1/menu/list", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            MenuListResponse result = JsonConvert.DeserializeObject<MenuListResponse>(responseString);

            if (result.ResponseCode != "0")
            {
                throw new Exception(result.ResponseMessage);
            }

            return result.Menus;
        }

        /// <summary>
        /// Narrows the request to one menu through menuId and returns the reply's Items list.
        /// </summary>
        public async Task<List<MenuItemData>> MenuItems(string serviceUrl, string profileId, string authKey, string accountId, string menuId)
        {
            var request = new MenuItemsRequest();

            request.ProfileId = profileId;
            request.AuthKey = authKey;
            request.AccountId = accountId;
            request.MenuId = menuId;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            HttpResponseMessage response = await Client.PostAsync("api/v1/menu/items", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            MenuItemsResponse result = JsonConvert.DeserializeObject<MenuItemsResponse>(responseString);

            if (result.ResponseCode != "0")
            {
                throw new Exception(result.ResponseMessage);
            }

            return result.Items;
        }

        /// <summary>
        /// Sends the whole orders list in a single post, so the service accepts or rejects it as
        /// one call. Success is signalled only by not throwing.
        /// </summary>
        public async Task SubmitOrders(string serviceUrl, string profileId, string authKey, string accountId, List<SaveOrderData> orders)
        {
            var request = new SubmitOrderRequest();

            request.ProfileId = profileId;
            request.AuthKey = authKey;
            request.AccountId = accountId;
            request.Orders = orders;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            HttpResponseMessage response = await Client.PostAsync("api/v1/order/submit", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            SubmitOrderResponse result = JsonConvert.DeserializeObject<SubmitOrderResponse>(responseString);

            if (result.ResponseCode != "0")
            {
                throw new Exception(result.ResponseMessage);
            }
        }

        /// <summary>
        /// Orders are listed for one menu and come back as LoadOrderData, a different type from the
        /// SaveOrderData that SubmitOrders sends.
        /// </summary>
        public async Task<List<LoadOrderData>> ListOrders(string serviceUrl, string profileId, string authKey, string accountId, string menuId)
        {
            var request = new ListOrdersRequest();

            request.ProfileId = profileId;
            request.AuthKey = authKey;
            request.AccountId = accountId;
            request.MenuId = menuId;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            HttpResponseMessage response = await Client.PostAsync("api/v1/order/list", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            ListOrdersResponse result = JsonConvert.DeserializeObject<ListOrdersResponse>(responseString);

            if (result.ResponseCode != "0")
            {
                throw new Exception(result.ResponseMessage);
            }

            return result.Orders;
        }

        /// <summary>
        /// Cancels one order by its string id under the given account.
        /// </summary>
        public async Task CancelOrder(string serviceUrl, string profileId, string authKey, string accountId, string orderId)
        {
            var request = new CancelOrderRequest();

            request.ProfileId = profileId;
            request.AuthKey = authKey;
            request.AccountId = accountId;
            request.OrderId = orderId;

            string content = JsonConvert.SerializeObject(request);

            var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
            Client.BaseAddress = new Uri(serviceUrl.TrimEnd('/') + "/");

            HttpResponseMessage response = await Client.PostAsync("api/v1/order/cancel", httpContent);

            response.EnsureSuccessStatusCode();

            var responseString = await response.Content.ReadAsStringAsync();

            CancelOrderResponse result = JsonConvert.DeserializeObject<CancelOrderResponse>(responseString);

            if (result.ResponseCode != "0")
            {
                throw new Exception(result.ResponseMessage);
            }
        }
    }

    /// <summary>
    /// Base of every response type. Most SchoolData methods throw unless ResponseCode is the string
    /// "0".
    /// </summary>
    public class ApiResponse
    {
        public ApiResponse()
        {
        }

        /// <summary>
        /// Compared as a string, so a reply carrying a numeric 0 only counts as success if
        /// Newtonsoft converts it to "0".
        /// </summary>
        public string ResponseCode { get; set; }

        public string ResponseMessage { get; set; }
    }

    /// <summary>
    /// Search fills only Name. The other four properties are sent with their default values.
    /// </summary>
    public class SchoolSearchRequest : SecureRequest
    {
        public SchoolSearchRequest()
        {
        }

        public string Name { get; set; }

        public string TownSuburb { get; set; }

        public string State { get; set; }

        public string Country { get; set; }

        public int Limit { get; set; }
    }
    /// <summary>
    /// Sent by GetSchool to the central API.
    /// </summary>
    public class SchoolConfigRequest : SecureRequest
    {
        public string SiteId { get; set; }

        public SchoolConfigRequest()
        {
        }
    }

    /// <summary>
    /// Carries the password in plain text inside the JSON body, and is sent to the caller's
    /// serviceUrl.
    /// </summary>
    public class RegisterRequest : SecureRequest
    {
        public string SiteId { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Mobile { get; set; }

        public RegisterRequest()
        {
        }
    }

    /// <summary>
    /// Returned by both RegisterSchool and LoginSchool. ProfileId and AuthKey are the pair passed
    /// to every later per-school call.
    /// </summary>
    public class RegisterResponse : ApiResponse
    {
        public RegisterResponse()
        {
        }

        public string ProfileId { get; set; }

        public string AuthKey { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string Mobile { get; set; }
    }

    /// <summary>
    /// Username holds the email that LoginSchool is given.
    /// </summary>
    public class LoginRequest : SecureRequest
    {
        public string SiteId { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public LoginRequest()
        {
        }
    }

    /// <summary>
    /// Carries only the profile credentials needed to list accounts.
    /// </summary>
    public class StudentListRequest : SecureRequest
    {
        public string ProfileId { get; set; }

        public string AuthKey { get; set; }

        public StudentListRequest()
        {
        }
    }

    /// <summary>
    /// Accounts is null when the reply omits it.
    /// </summary>
    public class StudentListResponse : ApiResponse
    {
        public StudentListResponse()
        {
        }

        public List<Student> Accounts { get; set; }
    }

    /// <summary>
    /// BirthDate is nullable, so it may be left unset.
    /// </summary>
    public class NewStudentRequest : SecureRequest
    {
        public string ProfileId { get; set; }

        public string AuthKey { get; set; }

        public string AccountNumber { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string CardNumber { get; set; }

        public DateTime? BirthDate { get; set; }

        public string SecurityCode { get; set; }

        public NewStudentRequest()
        {
        }
    }

    /// <summary>
    /// Account holds the newly created student returned by NewStudent.
    /// </summary>
    public class NewStudentResponse : ApiResponse
    {
        public NewStudentResponse()
        {
        }

        public Student Account { get; set; }
    }

    /// <summary>
    /// AccountId picks the one account to unregister under the profile.
    /// </summary>
    public class UnregisterStudentRequest : SecureRequest
    {
        public string ProfileId { get; set; }

        public string AuthKey { get; set; }

        public string AccountId { get; set; }

        public UnregisterStudentRequest()
        {
        }
    }

    public class UnregisterStudentResponse : ApiResponse
    {
        public UnregisterStudentResponse()
        {
        }
    }

    /// <summary>
    /// Identifies the profile only by its credentials.
    /// </summary>
    public class UnregisterSchoolRequest : SecureRequest
    {
        public string ProfileId { get; set; }

        public string AuthKey { get; set; }

        public UnregisterSchoolRequest()
        {
        }
    }

    public class UnregisterSchoolResponse : ApiResponse
    {
        public UnregisterSchoolResponse()
        {
        }
    }

    public class TransactionRequest : SecureRequest
    {
        public string ProfileId { get; set; }

        public string AuthKey { get; set; }

        public string AccountId { get; set; }

        /// <summary>
        /// Passed straight from Transactions with no checks. The service decides how they page the
        /// list.
        /// </summary>
        public int Offset { get; set; }
        public int Fetch { get; set; }

        public TransactionRequest()
        {
        }
    }

    /// <summary>
    /// Transactions is what the Transactions method returns.
    /// </summary>
    public class TransactionResponse : ApiResponse
    {
        public TransactionResponse()
        {
        }

        public List<TransactionData> Transactions { get; set; }
    }

    /// <summary>
    /// Both account ids travel in one request, so a transfer is a single post.
    /// </summary>
    public class TransferRequest : SecureRequest
    {
        public string ProfileId { get; set; }

        public string AuthKey { get; set; }

        public string FromAccountId { get; set; }

        public string ToAccountId { get; set; }

        public string Comment { get; set; }

        public decimal TransferAmt { get; set; }

        public TransferRequest()
        {
        }
    }

    public class TransferResponse : ApiResponse
    {
        public TransferResponse()
        {
        }
    }

    /// <summary>
    /// BalanceAmt is a decimal amount tied to one account.
    /// </summary>
    public class NotificationBalanceRequest : SecureRequest
    {
        public string ProfileId { get; set; }

        public string AuthKey { get; set; }

        public string AccountId { get; set; }

        public decimal BalanceAmt { get; set; }

        public NotificationBalanceRequest()
        {
        }
    }

    public class NotificationBalanceResponse : ApiResponse
    {
        public NotificationBalanceResponse()
        {
        }
    }

    /// <summary>
    /// Same three fields as the other per-account list requests.
    /// </summary>
    public class MessageListRequest : SecureRequest
    {
        public string ProfileId { get; set; }

        public string AuthKey { get; set; }

        public string AccountId { get; set; }

        public MessageListRequest()
        {
        }
    }

    public class MessageListResponse : ApiResponse
    {
        public MessageListResponse()
        {
        }

        public List<MessageData> Messages { get; set; }
    }

    /// <summary>
    /// Type is sent as a plain int, and the service sets what each value means.
    /// </summary>
    public class AddMessageRequest : SecureRequest
    {
        public string ProfileId { get; set; }

        public string AuthKey { get; set; }

        public string AccountId { get; set; }

        public int Type { get; set; }

        public string Message { get; set; }

        public AddMessageRequest()
        {
        }
    }

    /// <summary>
    /// MessageId keeps its default of 0 when the reply omits it.
    /// </summary>
    public class AddMessageResponse : ApiResponse
    {
        public AddMessageResponse()
        {
        }

        public long MessageId { get; set; }
    }

    /// <summary>
    /// MessageId is a long, matching AddMessageResponse.
    /// </summary>
    public class RemoveMessageRequest : SecureRequest
    {
        public string ProfileId { get; set; }

        public string AuthKey { get; set; }

        public string AccountId { get; set; }

        public long MessageId { get; set; }

        public RemoveMessageRequest()
        {
        }
    }

    public class RemoveMessageResponse : ApiResponse
    {
        public RemoveMessageResponse()
        {
        }
    }

    /// <summary>
    /// Same credentials and account fields as the other per-account requests.
    /// </summary>
    public class ProhibitedItemsListRequest : SecureRequest
    {
        public string ProfileId { get; set; }

        public string AuthKey { get; set; }

        public string AccountId { get; set; }

        public ProhibitedItemsListRequest()
        {
        }
    }

    /// <summary>
    /// Carries full item objects, while the modify request sends only int ids.
    /// </summary>
    public class ProhibitedItemsListResponse : ApiResponse
    {
        public ProhibitedItemsListResponse()
        {
        }

        public List<ProhibitedItemData> ProhibitedItems { get; set; }
    }

    /// <summary>
    /// Used for both the add and the remove post; ProhibitedItems holds the item ids of that post.
    /// </summary>
    public class ModifyProhibitedItemsRequest : SecureRequest
    {
        public string ProfileId { get; set; }

        public string AuthKey { get; set; }

        public string AccountId { get; set; }

        /// <summary>
        /// Holds the add list in the first post and the delete list in the second.
        /// </summary>
        public List<int> ProhibitedItems { get; set; }

        public ModifyProhibitedItemsRequest()
        {
        }
    }

    public class ModifyProhibitedItemsResponse : ApiResponse
    {
        public ModifyProhibitedItemsResponse()
        {
        }
    }

    /// <summary>
    /// Every card field is a string, and the amount is a decimal.
    /// </summary>
    public class PaymentRequest : SecureRequest
    {
        public string AccountNumber { get; set; }

        public string CardType { get; set; }

        public string CardName { get; set; }

        public string CardNumber { get; set; }

        public string CardCVC { get; set; }

        public string CardExpiryMonth { get; set; }

        public string CardExpiryYear { get; set; }

        public decimal PaymentAmt { get; set; }

        public PaymentRequest()
        {
        }
    }

    /// <summary>
    /// The card processor's receipt for a charge.
    /// </summary>
    public class PaymentResponse : ApiResponse
    {
        public PaymentResponse()
        {
        }

        /// <summary>
        /// These three fields line up with the SchoolPayment parameters receiptNo, paymentAmt and
        /// paymentDateTime.
        /// </summary>
        public string ReceiptNo { get; set; }

        public decimal PaymentAmt { get; set; }

        public DateTime PaymentDateTime { get; set; }
    }

    /// <summary>
    /// AccountId here is filled from SchoolPayment's accountNumber argument.
    /// </summary>
    public class SchoolPaymentRequest : SecureRequest
    {
        public string ProfileId { get; set; }

        public string AuthKey { get; set; }

        public string AccountId { get; set; }

        public string ReceiptNo { get; set; }

        public decimal PaymentAmt { get; set; }

        /// <summary>
        /// Sent with Newtonsoft's default date format.
        /// </summary>
        public DateTime PaymentDateTime { get; set; }

        public SchoolPaymentRequest()
        {
        }
    }

    /// <summary>
    /// Carries only the response code and message.
    /// </summary>
    public class SchoolPaymentResponse : ApiResponse
    {
        public SchoolPaymentResponse()
        {
        }
    }

    /// <summary>
    /// Shares the card fields of PaymentRequest and adds the schedule fields.
    /// </summary>
    public class AutoPaymentRequest : SecureRequest
    {
        public string AccountNumber { get; set; }

        public string CardType { get; set; }

        public string CardName { get; set; }

        public string CardNumber { get; set; }

        public string CardCVC { get; set; }

        public string CardExpiryMonth { get; set; }

        public string CardExpiryYear { get; set; }

        public decimal PaymentAmt { get; set; }

        /// <summary>
        /// Null is sent as a JSON null.
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// The plan's period id as text; "0" stops the plan.
        /// </summary>
        public string Interval { get; set; }

        /// <summary>
        /// A decimal amount passed through from AutoPayment.
        /// </summary>
        public decimal LowBalanceAmt { get; set; }

        public AutoPaymentRequest()
        {
        }
    }

    public class AutoPaymentResponse : ApiResponse
    {
        public AutoPaymentResponse()
        {
        }
    }

    /// <summary>
    /// AccountNumber is filled from PaymentDetail's accountId argument.
    /// </summary>
    public class PaymentDetailRequest : SecureRequest
    {
        public string AccountNumber { get; set; }

        public PaymentDetailRequest()
        {
        }
    }

    /// <summary>
    /// The account's payment plan, Interval 0 when there is none, and its BPay details.
    /// </summary>
    public class PaymentDetailResponse : ApiResponse
    {
        public PaymentDetailResponse()
        {
        }

        /// <summary>
        /// An int here, while AutoPaymentRequest.Interval is a string, so a value read here must be
        /// turned into text before it is sent back.
        /// </summary>
        public int Interval { get; set; }

        public DateTime? StartDate { get; set; }

        public decimal PaymentAmt { get; set; }

        public decimal LowBalanceAmt { get; set; }

        public string BPayBillerCode { get; set; }

        public long BPayReference { get; set; }
    }

    /// <summary>
    /// Sent by MenuList to the caller's serviceUrl.
    /// </summary>
    public class MenuListRequest : SecureRequest
    {
        public string ProfileId { get; set; }

        public string AuthKey { get; set; }

        public string AccountId { get; set; }

        public MenuListRequest()
        {
        }
    }

    public class MenuListResponse : ApiResponse
    {
        public MenuListResponse()
        {
        }

        public List<MenuData> Menus { get; set; }
    }

    /// <summary>
    /// MenuId narrows the reply to one menu's items.
    /// </summary>
    public class MenuItemsRequest : SecureRequest
    {
        public string ProfileId { get; set; }

        public string AuthKey { get; set; }

        public string AccountId { get; set; }

        public string MenuId { get; set; }

        public MenuItemsRequest()
        {
        }
    }

    public class MenuItemsResponse : ApiResponse
    {
        public MenuItemsResponse()
        {
        }

        public List<MenuItemData> Items { get; set; }
    }

    public class SubmitOrderRequest : SecureRequest
    {
        public string ProfileId { get; set; }

        public string AuthKey { get; set; }

        public string AccountId { get; set; }

        /// <summary>
        /// A write-side order type, distinct from the LoadOrderData that ListOrders returns.
        /// </summary>
        public List<SaveOrderData> Orders { get; set; }

        public SubmitOrderRequest()
        {
        }
    }

    public class SubmitOrderResponse : ApiResponse
    {
        public SubmitOrderResponse()
        {
        }
    }

    /// <summary>
    /// MenuId narrows the listed orders to one menu.
    /// </summary>
    public class ListOrdersRequest : SecureRequest
    {
        public string ProfileId { get; set; }

        public string AuthKey { get; set; }

        public string AccountId { get; set; }

        public string MenuId { get; set; }

        public ListOrdersRequest()
        {
        }
    }

    public class ListOrdersResponse : ApiResponse
    {
        public ListOrdersResponse()
        {
        }

        public List<LoadOrderData> Orders { get; set; }
    }

    /// <summary>
    /// OrderId is a string, and the request is scoped by account.
    /// </summary>
    public class CancelOrderRequest : SecureRequest
    {
        public string ProfileId { get; set; }

        public string AuthKey { get; set; }

        public string AccountId { get; set; }

        public string OrderId { get; set; }

        public CancelOrderRequest()
        {
        }
    }

    /// <summary>
    /// Carries only the response code and message, so CancelOrder returns nothing.
    /// </summary>
    public class CancelOrderResponse : ApiResponse
    {
        public CancelOrderResponse()
        {
        }
    }
}
