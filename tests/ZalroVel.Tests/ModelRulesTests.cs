using System.Linq;
using Xunit;
using ZalroVel.Models;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalroVel.Tests
{
    /// <summary>
    /// The validation rules the forms run before anything is sent.
    /// </summary>
    public class ModelRulesTests
    {
        /// <summary>
        /// A new instance on each read, so no test's edits to the school carry into another.
        /// </summary>
        private static SchoolInfo School => new SchoolInfo { Id = "1", Name = "School" };

        [Fact]
        public void RegisterNeedsMatchingEmailsAndPasswordOfSixWithLettersAndDigits()
        {
            var item = new SchoolRegister();
            // A blank model after DefaultData fails at least the school and email checks.
            item.DefaultData();
            item.Validate();
            Assert.Contains("Must enter select a school.", item.ErrorList);
            Assert.Contains("Must enter an email address.", item.ErrorList);

            item.School = School;
            item.Email = "a@b.c";
            item.ConfirmEmail = "x@b.c";
            item.FirstName = "Ann";
            item.Password = "abcdef";
            item.ConfirmPassword = "abcdef";
            item.Validate();
            // Only the two mismatches of this step are reported, in this order. The emails differ,
            // and 'abcdef' has six characters but no digit, so it breaks the password rule before
            // the confirmation is compared.
            Assert.Equal(new[] { "Emails must be the same.", "Password must be at least six characters long and contain numbers and letters." }, item.ErrorList);

            item.ConfirmEmail = "a@b.c";
            item.Password = "abc12";
            item.ConfirmPassword = "abc12";
            item.Validate();
            // 'abc12' has letters and digits but only five characters, so exactly one error, the
            // password rule, is left.
            Assert.Single(item.ErrorList);

            item.Password = "abc123";
            item.Validate();
            // With six characters and a digit the rule passes, and only the mismatch with the old
            // confirmation remains.
            Assert.Equal(new[] { "Passwords must be the same." }, item.ErrorList);

            item.ConfirmPassword = "abc123";
            item.Validate();
            Assert.True(item.IsValid);
        }

        [Fact]
        public void LoginNeedsSchoolCodeAndPassword()
        {
            var item = new SchoolLogin();
            item.DefaultData();
            item.LoginCode = "   ";
            item.Validate();
            // A login code of spaces is reported like the missing school and password, giving
            // three errors.
            Assert.Equal(3, item.ErrorList.Count);

            item.School = School;
            item.LoginCode = "parent@example.com";
            item.Password = "x";
            item.Validate();
            Assert.True(item.IsValid);
        }

        [Fact]
        public void TransferIsCappedAtTheMaximumNamedInTheMessage()
        {
            var item = new TransferItem();
            item.DefaultData();
            item.ToAccount = new TransferAccountInfo { Id = "A2", Name = "Ben" };
            item.MaximumAmt = 10M;
            item.TransferAmt = 10.01M;
            item.Validate();
            // 10.01 over a maximum of 10 fails, and the message prints the maximum in the current
            // culture's currency format, as {10M:C} does.
            Assert.Equal(new[] { $"Transfer amount must be less than or equal to {10M:C}." }, item.ErrorList);

            item.TransferAmt = 10M;
            item.Validate();
            // Equal to the maximum passes: the cap is inclusive.
            Assert.True(item.IsValid);

            item.TransferAmt = 0M;
            item.Validate();
            // Zero is treated as no amount entered rather than as a value under the cap.
            Assert.Equal(new[] { "Must enter a transfer amount." }, item.ErrorList);
        }

        [Fact]
        public void OneOffTopupNeedsEveryCardFieldAndAPositiveAmount()
        {
            var item = new TopupOneOffItem();
            item.DefaultData();
            item.Validate();
            // Six errors: one for each of the five card fields and one for the amount.
            Assert.Equal(6, item.ErrorList.Count);

            item.CardNumber = "4111";
            item.CardName = "Ann";
            item.CardCCV = "123";
            item.CardExpiryMonth = "01";
            item.CardExpiryYear = "2030";
            item.RechargeAmt = -1M;
            item.Validate();
            // A negative amount gets the same message as a missing one.
            Assert.Equal(new[] { "Must enter a payment amount." }, item.ErrorList);
        }

        [Fact]
        public void AutoTopupNeedsCardTypePeriodAndAgreedTerms()
        {
            var item = new TopupAutoItem();
            item.DefaultData();
            item.CardNumber = "4111";
            item.CardName = "Ann";
            item.CardCCV = "123";
            item.CardExpiryMonth = "01";
            item.CardExpiryYear = "2030";
            item.RechargeAmt = 20M;
            item.Validate();
            // With the card and amount filled, the three remaining checks report in this order:
            // card type, frequency, terms.
            Assert.Equal(new[] { "Must select a card type.", "Must select payment frequency.", "Must agree to the terms." }, item.ErrorList);

            item.CardType = new CardTypeInfo { Id = "VISA", Name = "Visa" };
            item.AutoPeriod = new PeriodTypeInfo { Id = "4", Name = "When Below Balance" };
            item.AgreeTerms = true;
            item.Validate();
            Assert.True(item.IsValid);
            // The below-balance period also turns on ShowLowBalanceAmt.
            Assert.True(item.ShowLowBalanceAmt);
        }
    }
}
