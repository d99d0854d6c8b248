using System.Reactive;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Besst.Core;
using Besst.Core.DataAccess.LiteDb;
using Besst.Core.ViewModels.Implementations;
using Besst.Core.DataAccess.Models;
using Besst.Core.Services;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.Users;
using Besst.DataAccess.Configuration;
using Besst.Helper;
using ReactiveUI;
using Splat;
using Velrivel.Desktop.Views;
using Xunit;
using static Velrivel.Tests.Account.Started;

namespace Velrivel.Tests.Account;

public class AccountTests
{
    static void LogInAs(Started s, string name, string password)
    {
        s.Find<TextBox>("UserName").Text = name;
        s.Find<TextBox>("Password").Text = password;
        s.Find<CheckBox>("AgreePrecautions").IsChecked = true;
    }

    [AvaloniaFact]
    public async Task FirstStart_offers_language_login_and_offline_use()
    {
        await using var s = await Begin();

        await s.Vm.FirstUserLoginCommand.Execute("ChangeLanguage");
        Assert.True(s.Vm.IsFirstSetting && s.Showing("SettingDialog"));
        await s.Vm.FirstUserLoginCommand.Execute("OnlineLogin");
        Assert.True(!s.Vm.IsFirstSetting && s.Showing("UserLoginDialog"));
        await s.Vm.FirstUserLoginCommand.Execute("OffLine");
        Assert.False(s.Open);
        Assert.Equal(LoginState.OffLine, s.Vm.LoginState);
    }

    [AvaloniaFact]
    public async Task Login_refuses_a_wrong_password_takes_the_right_one_and_the_toggle_logs_out()
    {
        await using var s = await Begin();
        s.CloseDialog();
        var toggle = s.Vm.UserLoginAsync();
        Assert.True(s.Showing("UserLoginDialog"));

        LogInAs(s, "tester@example.com", "wrong");
        Assert.False(await s.Vm.LoginCommand.Execute("LoginConfirm"));
        Assert.Equal("Incorrect e-mail or password", s.Vm.LoginValidation);

        s.Find<TextBox>("Password").Text = "Test1234";
        Assert.True(await s.Vm.LoginCommand.Execute("LoginConfirm"));
        await toggle;
        Assert.Equal(LoginState.OnLine, s.Vm.LoginState);
        Assert.Equal("U1001", Locator.Current.GetService<ILoginService>().CurrenUser.UId);
        Assert.False(s.Open);

        await s.Vm.UserLoginAsync();
        Assert.Equal(LoginState.OffLine, s.Vm.LoginState);
    }

    [AvaloniaFact]
    public async Task RememberedPassword_is_stored_encrypted_and_filled_in_at_the_next_start()
    {
        // A start without -i: the login service keeps its data in a file.
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        var factory = new LiteDbUnitOfWorkFactory(new DatabaseConfiguration { ConnectionString = file });
        Locator.CurrentMutable.RegisterConstant<ILoginService>(new LoginService(Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance, factory));
        try
        {
            await using (var s = await Begin())
            {
                await s.Vm.FirstUserLoginCommand.Execute("OnlineLogin");
                LogInAs(s, "tester@example.com", "Test1234");
                s.Find<CheckBox>("RememberPassword").IsChecked = true;
                Assert.True(await s.Vm.LoginCommand.Execute("LoginConfirm"));
            }
            using (var uow = factory.Create())
            {
                var stored = uow.GetRepository<UserModel>().GetById("User");
                Assert.True(stored.IsRemember);
                Assert.NotEqual("Test1234", stored.Password);
                Assert.Equal("Test1234", EncryptHelper.Decrypt(stored.Password, PasswordKey.PrivateKey));
            }

            await using (var s = await Begin(new MainWindow { ViewModel = new MainWindowViewModel() }))
            {
                await s.Vm.FirstUserLoginCommand.Execute("OnlineLogin");
                Assert.Equal(("tester@example.com", "Test1234"), (s.Find<TextBox>("UserName").Text, s.Vm.Password));
                s.Find<TextBox>("UserName").Text = "other@example.com";
                Assert.Equal("", s.Vm.Password);
                s.Find<TextBox>("UserName").Text = "tester@example.com";
                Assert.Equal("Test1234", s.Vm.Password);
            }
        }
        finally
        {
            Locator.CurrentMutable.UnregisterCurrent(typeof(ILoginService));
            File.Delete(file);
        }
    }

    [AvaloniaFact]
    public async Task Register_checks_the_invite_code_and_sends_the_form()
    {
        await using var s = await Begin();
        await s.Vm.CreateRegisterDialogAsync();
        var form = s.Vm.RegisterInfoInfo;
        Assert.True(s.Showing("RegisterDialog") && form.CountryDatas.Count > 200);
        await Until(() => form.AuditorModels?.SingleOrDefault()?.Account == "auditor@example.com");

        form.InviteCode = "UNKNOWN1";
        await Until(() => form.InviteCodeValidation == "The invitation code is invalid");
        form.InviteCode = "INVITE02";
        await Until(() => form.InviteCodeValidation == "The invitation code has been used");
        form.InviteCode = "INVITE01";
        await Until(() => form.Email == "new.dealer@example.com");
        Assert.False(form.InviteCodeError);

        await s.Vm.RegisterCommand.Execute();
        Assert.Equal(("Please enter the name", "Please choose the country"), (form.NameValidation, form.CountryValidation));
        (form.Name, form.Address, form.Postcode) = ("New Dealer", "2 Test Road", "10115");
        form.SelectedCountryData = form.CountryDatas.First(c => c.area_en == "Germany");
        Assert.False(form.NameError || form.CountryError || form.AddressError || form.PostcodeError);

        await s.Vm.RegisterCommand.Execute();
        var sent = s.Cloud.Received.Last(r => r.Path.EndsWith("orgAudit/save")).Form;
        Assert.Equal(("INVITE01", "new.dealer@example.com", "Germany"), (sent["invite_code"], sent["email"], sent["country"]));
        Assert.True(s.Showing("SuccessDialog"));
        Assert.Equal("The application has been submitted", s.Vm.DialogText);
    }

    [AvaloniaFact]
    public async Task ResetPassword_sends_a_code_counts_down_and_the_new_password_logs_in()
    {
        await using var s = await Begin();
        s.Vm.UserName = "tester@example.com";
        await s.Vm.OpenForgetPassword();
        var info = s.Vm.ResetPasswordInfo;
        Assert.True(s.Showing("ResetPasswordDialog") && info.Email == "tester@example.com");

        await ((ReactiveCommand<Unit, Unit>)s.Vm.GetVerificationCodeCommand).Execute();
        Assert.True(info.IsWaitingVerify && info.CountDown > 55);
        Assert.Equal("The e-mail has been sent", info.EmailValidation);
        info.CountDown = 2;
        await Until(() => !info.IsWaitingVerify);

        (info.Code, info.Password, info.ConfirmPassword) = (s.Cloud.Codes["tester@example.com"], "NewPass123", "NewPass123");
        await s.Vm.ResetCommitCommand.Execute();
        Assert.True(s.Showing("SuccessDialog"));
        await Until(() => s.Showing("UserLoginDialog"));

        LogInAs(s, "tester@example.com", "NewPass123");
        Assert.True(await s.Vm.LoginCommand.Execute("LoginConfirm"));
        await s.Vm.LogoutCommand.Execute();
    }

    [AvaloniaFact]
    public async Task Exit_asks_first_and_No_keeps_the_program()
    {
        await using var s = await Begin();
        s.CloseDialog();
        var exit = s.Vm.ExitSystemAsync();
        Assert.True(s.Showing("ExitSystemDialog"));
        s.CloseDialog(DialogResult.No);
        await exit;
        Assert.True(s.Window.IsVisible);
    }

    [AvaloniaFact]
    public async Task Validation_texts_of_login_registration_and_reset()
    {
        await using var s = await Begin();
        var vm = s.Vm;
        Assert.False(await vm.LoginCommand.Execute("LoginConfirm"));
        Assert.Equal("Please enter the user name", vm.LoginValidation);
        vm.UserName = "tester@example.com";
        Assert.False(await vm.LoginCommand.Execute("LoginConfirm"));
        Assert.Equal("Please enter the password", vm.LoginValidation);
        vm.Password = "Test1234";
        Assert.False(await vm.LoginCommand.Execute("LoginConfirm"));
        Assert.Equal("Please read and agree to the precautions", vm.PrecautionsValidation);

        vm.RegisterInfoInfo.Email = "not-an-e-mail";
        await vm.RegisterCommand.Execute();
        Assert.Equal("The e-mail address is incorrect", vm.RegisterInfoInfo.EmailValidation);
        vm.RegisterInfoInfo.Email = " ";
        await vm.RegisterCommand.Execute();
        Assert.Equal("Please enter the e-mail", vm.RegisterInfoInfo.EmailValidation);

        vm.ResetPasswordInfo = new ResetPasswordInfo { Email = "tester@example.com", Code = "123456", Password = "short1", ConfirmPassword = "short1" };
        await vm.ResetCommitCommand.Execute();
        Assert.Equal("The password must be 8 to 16 letters or digits", vm.ResetPasswordInfo.ResetValidation);
        (vm.ResetPasswordInfo.Password, vm.ResetPasswordInfo.ConfirmPassword) = ("NewPass123", "NewPass124");
        await vm.ResetCommitCommand.Execute();
        Assert.Equal("The passwords do not match", vm.ResetPasswordInfo.ResetValidation);
    }
}
