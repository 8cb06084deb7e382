/*
 * Runs the app's settings screen, which sells and restores in-app purchases and can clear stored
 * draws. OnCreateView binds the buttons and attaches handlers, and OnResume refreshes button
 * states and prices. Each billing call (PurchaseItem, WasItemPurchased, GetProductPrice) connects
 * through Plugin.InAppBilling, makes one request and disconnects in a finally block. Outcomes are
 * written to Xamarin.Essentials Preferences under the product id, and the buttons are redrawn from
 * PurchaseFunctions states through UpdatePaidButtons on the main thread. Static properties and a
 * few dialog helpers round out the class.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Java.Lang;
using KinoStats.Helpers;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.CurrentActivity;
using Plugin.InAppBilling;
using Plugin.StoreReview;
using Polly;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Activity = Android.App.Activity;
using ActivityCompat = AndroidX.Core.App.ActivityCompat;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Console = System.Console;
using ContextCompat = AndroidX.Core.Content.ContextCompat;
using Environment = System.Environment;
using Toast = Android.Widget.Toast;

namespace KinoStats
{
    [Activity(Label = "KinoStats",Theme = "@style/AppTheme.NoActionBar", MainLauncher = true, LaunchMode = Android.Content.PM.LaunchMode.SingleInstance)]
    public partial class FragmentSettings : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Shared by DisplayLoadingMessage and ChangeLoadingMessage. It is null whenever no loading
        /// dialog has been shown or the last one has been dismissed.
        /// </summary>
        ProgressDialog progressDialog;
        /// <summary>
        /// WasItemPurchased writes this when billing errors occur, and RestorePurchases reads it
        /// when nothing was restored. Nothing clears it, so a message from an earlier restore stays
        /// until another error overwrites it.
        /// </summary>
        string RestorePurchasesStatusMessage;

        /// <summary>
        /// Loaded from string resources in OnCreateView, so GetKinoUrl only builds a full address
        /// after the view has been created.
        /// </summary>
        string KinoUrl;
        string KinoParams;

        //Purchase Pro feature Buttons
        Button PurchaseOddEvenNotificationButton;
        Button PurchaseDateRangeExtendButton;
        Button PurchaseAdRemovalButton;
        Button RestorePurchaseButton;
        Button DeleteDrawsButton;

        Button SelectNumbersButton;
        Button ClearHistoryButton;

        Button SearchBonus;
        Button RandromGeneratorButton;
        Button Super3Button;

        Button SearchButton;
        Button searchLeastButton;
        Button savedListButton;
        Button oddEvenButton;
        CheckBox ClearCheckBox;
        CheckBox seperateCheckBox;
        CheckBox showListsCheckBox;
        CheckBox saveCheckBox;
        CheckBox searchFromListCheckBox;
        Spinner ShowResultsSpinner;
        Spinner spinner;
        Spinner dateToSpinner;
        Spinner unluckySpinner;

        TextView ListTextView;
        TextView ListNameTextView;
        TextView HistoryTextView;

        List<string> dates;
        List<int> kinoNums;
        Random rnd;

        int ShowResultsSpinnerPosition;
        int TotalNumbersSelected;
        int spinnerPosition;
        int spinnerDateToPosition;
        int unluckySpinnerPosition;

        int[] numsFoundedCount;
        int[] numsFoundedSorted;

        Uri url;

        Dictionary<string,string> StoredDates = new Dictionary<string, string>();
        HttpClient client = new HttpClient();

        AlertDialog.Builder NumberSelectionAlertDialogBuilder;
        AlertDialog NumberSelectionAlertDialog;
        List<ToggleButton> AllNumbersList;

        /// <summary>
        /// Inflates the layout, initialises Xamarin.Essentials and reads the purchase buttons and
        /// URL strings. It then attaches one handler per button. If no inflater is passed, it falls
        /// back to the activity's system inflater service.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (inflater == null)
                inflater = (LayoutInflater)Activity.GetSystemService(Android.Content.Context.LayoutInflaterService);

            View view = inflater.Inflate(Resource.Layout.FragmentSettings, container, false);

            // Essentials must be initialised before the handlers use Connectivity, Preferences or
            // MainThread.
            Xamarin.Essentials.Platform.Init(Activity, savedInstanceState);

            //Purchase Buttons
            PurchaseOddEvenNotificationButton = view.FindViewById<Button>(Resource.Id.buttonPurchaseOddEvenNotification);
            PurchaseDateRangeExtendButton = view.FindViewById<Button>(Resource.Id.buttonPurchaseDateRange);
            PurchaseAdRemovalButton = view.FindViewById<Button>(Resource.Id.buttonPurchaseAdRemoval);
            RestorePurchaseButton = view.FindViewById<Button>(Resource.Id.buttonRestorePurchases);
            DeleteDrawsButton = view.FindViewById<Button>(Resource.Id.buttonDeleteDraws);

            KinoUrl = GetString(Resource.String.KinoStatsUrl);
            KinoParams = GetString(Resource.String.KinoStatsParams);

            // Only opens the confirmation dialog; nothing is deleted until the user confirms.
            DeleteDrawsButton.Click += (sender, e) =>
            {
                DeleteDraws();
            };
            // The restore runs first so the ad check sees any ad-removal purchase it just
            // recorded. The cast assumes the host activity is MainActivity.
            RestorePurchaseButton.Click += async (a, b) =>
            {
                await RestorePurchases().ConfigureAwait(false);

                if (PurchaseFunctions.HasPurchasedAdRemoval())
                {
                    ((MainActivity)Activity).UnLoadAds();
                }
            };
            // The bool from PurchaseItem is ignored and the buttons are redrawn from stored state
            // instead. ConfigureAwait(false) can resume off the UI thread, which works here
            // because UpdatePaidButtons posts its changes to the main thread.
            PurchaseOddEvenNotificationButton.Click += async (a, b) =>
            {
                await PurchaseItem(GetString(Resource.String.PurchaseDelayOddEvenNumbersNotification)).ConfigureAwait(false);

                UpdatePurchaseButtons();
            };
            PurchaseDateRangeExtendButton.Click += async (a, b) =>
            {
                await PurchaseItem(GetString(Resource.String.PurchaseDateRangeSelectionProductId)).ConfigureAwait(false);

                UpdatePurchaseButtons();
            };
            // After buying ad removal, ads are unloaded at once if the purchase took effect, and
            // then the buttons are refreshed.
            PurchaseAdRemovalButton.Click += async (a, b) =>
            {
                await PurchaseItem(GetString(Resource.String.PurchaseAdRemovalProductId)).ConfigureAwait(false);

                if (PurchaseFunctions.HasPurchasedAdRemoval())
                {
                    ((MainActivity)Activity).UnLoadAds();
                }

                UpdatePurchaseButtons();
            };

            return view;
        }

        /// <summary>
        /// Asks before deleting. Only the positive button acts: it sets the "StoredDatesList"
        /// preference, the same key behind the StoredDatesList property, to an empty string. The
        /// negative handler does nothing beyond letting the dialog close.
        /// </summary>
        void DeleteDraws()
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(Activity, Resource.Style.AlertDialogCustomTheme);
            alert.SetTitle(GetString(Resource.String.settingsDeleteDrawsQuestion));
            alert.SetMessage(GetString(Resource.String.settingsDeleteDrawsMessage));
            alert.SetIcon(Resource.Drawable.delete);
            alert.SetCancelable(true);
            alert.SetPositiveButton(GetString(Resource.String.settingsDelete), (dialogSender, dialogEvent) =>
            {
                Preferences.Set("StoredDatesList", string.Empty);
            });
            alert.SetNegativeButton(GetString(Resource.String.cancel), (dialogSender, dialogEvent) =>
            {

            });
            alert.Show();
        }

        /// <summary>
        /// Buys one in-app item when the device reports internet access; otherwise it shows a
        /// connectivity snackbar. Every path returns false, a completed purchase included, so
        /// callers learn the outcome from Preferences or PurchaseFunctions, not from the return
        /// value.
        /// </summary>
        public async Task<bool> PurchaseItem(string productId)
        {
            if(Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                var billing = CrossInAppBilling.Current;

                try
                {
                    var connected = await billing.ConnectAsync(true).ConfigureAwait(false);
                    // A declined or failed connection returns early, and the finally block below
                    // still disconnects.
                    if (!connected)
                    {
                        //user can decline to connect, this is common
                        return false;
                    }

                    var verifyPurchase = new InAppBillingVerify();

                    //try to purchase item
                    var purchase = await billing.PurchaseAsync(productId, Plugin.InAppBilling.ItemType.InAppPurchase, verifyPurchase).ConfigureAwait(false);
                    //possibility that a null came through.
                    if (purchase == null)
                    {
                        return false;
                    }
                    else if (purchase.State == PurchaseState.Purchased)
                    {
                        await PurchaseFunctions.AcknowledgePurchase(purchase).ConfigureAwait(false);
                        Preferences.Set(productId, 1);
                    }
                    else if (purchase.State == PurchaseState.PaymentPending)
                    {
                        Preferences.Set(productId, 0);
                    }
                }
                catch (InAppBillingPurchaseException purchaseEx)
                {
                    // Five errors map to user messages. AlreadyOwned also records the item as
                    // owned and refreshes the buttons, so trying to buy something already owned
                    // still unlocks it. Any other error leaves the message empty and returns false
                    // without telling the user.
                    string message = string.Empty;
                    
                    //Billing Exception handle this based on the type
                    switch (purchaseEx.PurchaseError)
                    {
                        case PurchaseError.AppStoreUnavailable:
                            message = GetString(Resource.String.BillingErrorAppStoreUnavailable);
                            break;
                        case PurchaseError.BillingUnavailable:
                            message = GetString(Resource.String.BillingErrorBillingUnavailable);
                            break;
                        case PurchaseError.PaymentInvalid:
                            message = GetString(Resource.String.BillingErrorPaymentInvalid);
                            break;
                        case PurchaseError.PaymentNotAllowed:
                            message = GetString(Resource.String.BillingErrorPaymentNotAllowed);
                            break;
                        case PurchaseError.AlreadyOwned:
                            message = GetString(Resource.String.BillingErrorAlreadyOwned);
                            Preferences.Set(productId, 1);
                            UpdatePurchaseButtons();
                            break;
                    }

                    if (string.IsNullOrWhiteSpace(message))
                    {
                        return false;
                    }
                    else
                    {
                        ((MainActivity)Activity).DisplaySnackBarMessage(message);
                        return false;
                    }
                }
                catch (TaskCanceledException exc)
                {
                    // Cancellation is only logged, and execution falls through to the final return
                    // false.
                    System.Console.WriteLine("TaskCanceledException thrown with message: " + exc.Message);
                }
                catch (System.Exception ex)
                {
                    // Unexpected failures go to App Center crash reporting, and the user sees the
                    // generic store-unavailable message.
                    Crashes.TrackError(ex);
                    
                    ((MainActivity)Activity).DisplaySnackBarMessage(GetString(Resource.String.BillingErrorAppStoreUnavailable));
                }
                finally
                {
                    // This runs on every exit from the try block, early returns included, so the
                    // billing connection is always closed before the method finishes.
                    await billing.DisconnectAsync().ConfigureAwait(false);
                }
            }
            else
            {
                ((MainActivity)Activity).DisplaySnackBarMessage(GetString(Resource.String.NetworkConnectivityMessage));
            }

            return false;
        }

        /// <summary>
        /// Checks the three products one after another, in the order ad removal, date range, then
        /// odd/even notification. Each check opens and closes its own billing connection. If any
        /// check finds its product, e.g. results [false, true, false], the success message is shown
        /// and the buttons are refreshed. Otherwise the user sees the last stored error or the "no
        /// products found" text.
        /// </summary>
        async Task RestorePurchases()
        {
            var networkAccess = Connectivity.NetworkAccess;

            List<bool> restorePurchasesResults = new List<bool>();

            if (networkAccess == NetworkAccess.Internet)
            {
                // Restore each purchase
                restorePurchasesResults.Add(await WasItemPurchased(GetString(Resource.String.PurchaseAdRemovalProductId)).ConfigureAwait(false));
                restorePurchasesResults.Add(await WasItemPurchased(GetString(Resource.String.PurchaseDateRangeSelectionProductId)).ConfigureAwait(false));
                restorePurchasesResults.Add(await WasItemPurchased(GetString(Resource.String.PurchaseDelayOddEvenNumbersNotification)).ConfigureAwait(false));

                if (restorePurchasesResults.Contains(true))
                {
                    ((MainActivity)Activity).DisplaySnackBarMessage(GetString(Resource.String.RestorePurchasesSuccessMessage));

                    UpdatePurchaseButtons();
                }
                else
                {
                    // Falls back to "no products found" only when no billing error left a message.
                    if (string.IsNullOrEmpty(RestorePurchasesStatusMessage))
                    {
                        RestorePurchasesStatusMessage = GetString(Resource.String.RestorePurchaseNoProductsFoundMessage);
                    }

                    // Display message
                    ((MainActivity)Activity).DisplaySnackBarMessage(RestorePurchasesStatusMessage);
                }

            }
            else
            {
                ((MainActivity)Activity).DisplaySnackBarMessage(GetString(Resource.String.NetworkConnectivityMessage));
            }
        }

        /// <summary>
        /// Reports whether productId appears in the user's in-app purchase list, whatever its
        /// state. It writes 1 to Preferences only when that entry's state is Purchased. For
        /// example, a pending entry returns true, which counts as success in RestorePurchases, but
        /// it is not stored as owned.
        /// </summary>
        public async Task<bool> WasItemPurchased(string productId)
        {
            var billing = CrossInAppBilling.Current;
            var purchased = false;

            try
            {
                var connected = await billing.ConnectAsync(true).ConfigureAwait(false);
                if (!connected)
                {
                    //we are offline or can't connect, don't try to restore
                    return false;
                }

                var verifyPurchase = new InAppBillingVerify();
                // Any connection or query failure is handled by the catch blocks below, and the
                // method then returns false unless the error was AlreadyOwned.
                var purchases = await billing.GetPurchasesAsync(Plugin.InAppBilling.ItemType.InAppPurchase).ConfigureAwait(false);
                if (purchases != null)
                {
                    bool productIdFound = purchases.Any(p => p.ProductId == productId);
                    if (productIdFound)
                    {
                        // First cannot fail here, because Any has just confirmed a matching entry
                        // exists.
                        InAppBillingPurchase purchasedItem = purchases.First(x => x.ProductId == productId);

                        if (purchasedItem.State == PurchaseState.Purchased)
                        {
                            Preferences.Set(productId, 1);
                        }
                    }

                    return productIdFound;
                }
                else
                {
                    return false;
                }
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                // Each recognised error stores a message for RestorePurchases to display.
                // AlreadyOwned also records the product as owned and sets the result to true.
                // DeveloperError, ItemUnavailable and GeneralError leave the earlier message
                // unchanged.
                string message = string.Empty;

                //Billing Exception handle this based on the type
                switch (purchaseEx.PurchaseError)
                {
                    case PurchaseError.AppStoreUnavailable:
                        RestorePurchasesStatusMessage = GetString(Resource.String.BillingErrorAppStoreUnavailable);
                        break;
                    case PurchaseError.BillingUnavailable:
                        RestorePurchasesStatusMessage = GetString(Resource.String.BillingErrorBillingUnavailable);
                        break;
                    case PurchaseError.PaymentInvalid:
                        RestorePurchasesStatusMessage = GetString(Resource.String.BillingErrorPaymentInvalid);
                        break;
                    case PurchaseError.PaymentNotAllowed:
                        RestorePurchasesStatusMessage = GetString(Resource.String.BillingErrorPaymentNotAllowed);
                        break;
                    case PurchaseError.AlreadyOwned:
                        RestorePurchasesStatusMessage = GetString(Resource.String.BillingErrorAlreadyOwned);
                        Preferences.Set(productId, 1);
                        purchased = true; // Special case where it was an issue with Google not counting a purchase as paid when it should be.
                        break;
                    case PurchaseError.UserCancelled:
                        RestorePurchasesStatusMessage = GetString(Resource.String.BillingError_ItemUnavailable);
                        break;
                    case PurchaseError.DeveloperError:
                        break;
                    case PurchaseError.ItemUnavailable:
                        break;
                    case PurchaseError.GeneralError:
                        break;
                }

                if (string.IsNullOrWhiteSpace(message))
                {
                    // The local message is never assigned in this catch, so this return always
                    // runs. It yields true only for the AlreadyOwned case.
                    return purchased;
                }
            }
            catch (TaskCanceledException exc)
            {
                // Cancellation is logged, and the method returns false after the finally block
                // disconnects.
                System.Console.WriteLine("TaskCanceledException thrown with message: " + exc.Message);
            }
            catch (System.Exception ex)
            {
                // The crash is reported and a store-unavailable message is stored, so a restore
                // with no finds shows that message instead of "no products found".
                Crashes.TrackError(ex);
                RestorePurchasesStatusMessage = GetString(Resource.String.BillingErrorAppStoreUnavailable);
            }
            finally
            {
                await billing.DisconnectAsync().ConfigureAwait(false);
            }

            return purchased;
        }

        /// <summary>
        /// Redraws each of the three purchase buttons from the state PurchaseFunctions reports for
        /// its product.
        /// </summary>
        void UpdatePurchaseButtons()
        {
            UpdatePaidButtons(PurchaseOddEvenNotificationButton, PurchaseFunctions.GetPurchaseOddEvenDelayNotificationPurchaseState());
            UpdatePaidButtons(PurchaseDateRangeExtendButton, PurchaseFunctions.GetPurchaseDateRangeSelectionPurchaseState());
            UpdatePaidButtons(PurchaseAdRemovalButton, PurchaseFunctions.GetPurchaseAdRemovalPurchaseState());
        }

        /// <summary>
        /// Returns the localized price of the first product the store returns for productId. It
        /// returns an empty string when it cannot connect, when the list is null, or on any error,
        /// including an empty list, whose [0] index throws and lands in the general catch. Callers
        /// treat empty as "keep the current button text".
        /// </summary>
        async Task<string> GetProductPrice(string productId)
        {
            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync(true).ConfigureAwait(false);
                if (!connected)
                {
                    //we are offline or can't connect, don't try to purchase
                    return string.Empty;
                }

                var products = await billing.GetProductInfoAsync(Plugin.InAppBilling.ItemType.InAppPurchase, productId).ConfigureAwait(false);

                if (products != null)
                {
                    return products.ToList()[0].LocalizedPrice;
                }

            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                string message = string.Empty;

                //Billing Exception handle this based on the type
                switch (purchaseEx.PurchaseError)
                {
                    case PurchaseError.AppStoreUnavailable:
                        message = GetString(Resource.String.BillingErrorAppStoreUnavailable);
                        break;
                    case PurchaseError.BillingUnavailable:
                        message = GetString(Resource.String.BillingErrorBillingUnavailable);
                        break;
                    case PurchaseError.PaymentInvalid:
                        message = GetString(Resource.String.BillingErrorPaymentInvalid);
                        break;
                    case PurchaseError.PaymentNotAllowed:
                        message = GetString(Resource.String.BillingErrorPaymentNotAllowed);
                        break;
                }

                // Only the four listed errors show a snackbar. Both branches end by returning an
                // empty string.
                if (string.IsNullOrWhiteSpace(message))
                {
                    return string.Empty;
                }
                else
                {
                    ((MainActivity)Activity).DisplaySnackBarMessage(message);
                }
            }
            catch (TaskCanceledException exc)
            {
                System.Console.WriteLine("TaskCanceledException thrown with message: " + exc.Message);
            }
            catch (System.Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                await billing.DisconnectAsync().ConfigureAwait(false);
            }

            return string.Empty;
        }

        /// <summary>
        /// Sets Enabled on the view and, recursively, on every descendant of a ViewGroup. Spinners
        /// also have Clickable toggled, because Enabled alone is not enough to stop them from being
        /// opened.
        /// </summary>
        void EnableOrDisableView(View view, bool enabled)
        {
            view.Enabled = enabled;
            if(view is Spinner)
            {
                view.Clickable = enabled;
            }
            if (view is ViewGroup viewGroup)
            {
                for (int x = 0; x < viewGroup.ChildCount; x++)
                {
                    EnableOrDisableView(viewGroup.GetChildAt(x), enabled);
                }
            }
        }

        /// <summary>
        /// Changes are posted to the main thread, so this can be called from continuations that
        /// resume off the UI thread. NotPurchased only re-enables the button and keeps its text,
        /// which UpdatePriceForProFeatures may later set to a price. Purchased disables the button
        /// and shows the confirmation text. Pending keeps the button enabled and shows the pending
        /// text.
        /// </summary>
        void UpdatePaidButtons(Button button, PurchaseStateEnum purchaseState)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (purchaseState == PurchaseStateEnum.NotPurchased)
                {
                    button.Enabled = true;
                }
                if (purchaseState == PurchaseStateEnum.Purchased)
                {
                    button.Enabled = false;
                    button.Text = GetString(Resource.String.BillingPurchaseConfirmed);
                }
                if (purchaseState == PurchaseStateEnum.PurchasePending)
                {
                    button.Enabled = true;
                    button.Text = GetString(Resource.String.BillingMessagePendingPurchase);
                }
            });
        }

        /// <summary>
        /// Started without being awaited from OnResume. With internet access, it fetches prices one
        /// product at a time, only for products still NotPurchased, so owned or pending buttons
        /// keep their status text. Each price is posted to the main thread, and an empty price
        /// leaves the button unchanged.
        /// </summary>
        async void UpdatePriceForProFeatures()
        {
            // Update Products PriceTo
            var networkAccess = Connectivity.NetworkAccess;

            if (networkAccess == NetworkAccess.Internet)
            {
                try
                {
                    if (PurchaseFunctions.GetPurchaseAdRemovalPurchaseState() == PurchaseStateEnum.NotPurchased)
                    {
                        string purchaseAdRemovalPrice = await GetProductPrice(GetString(Resource.String.PurchaseAdRemovalProductId)).ConfigureAwait(false);

                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            if (!string.IsNullOrEmpty(purchaseAdRemovalPrice))
                            {
                                PurchaseAdRemovalButton.Text = purchaseAdRemovalPrice;
                            }
                        });
                    }

                    if (PurchaseFunctions.GetPurchaseDateRangeSelectionPurchaseState() == PurchaseStateEnum.NotPurchased)
                    {
                        string purchaseDateRangeExtendPrice = await GetProductPrice(GetString(Resource.String.PurchaseDateRangeSelectionProductId)).ConfigureAwait(false);

                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            if (!string.IsNullOrEmpty(purchaseDateRangeExtendPrice))
                            {
                                PurchaseDateRangeExtendButton.Text = purchaseDateRangeExtendPrice;
                            }
                        });
                    }
                    if (PurchaseFunctions.GetPurchaseOddEvenDelayNotificationPurchaseState() == PurchaseStateEnum.NotPurchased)
                    {
                        string purchaseOddEvenNotificationPrice = await GetProductPrice(GetString(Resource.String.PurchaseDelayOddEvenNumbersNotification)).ConfigureAwait(false);

                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            if (!string.IsNullOrEmpty(purchaseOddEvenNotificationPrice))
                            {
                                PurchaseOddEvenNotificationButton.Text = purchaseOddEvenNotificationPrice;
                            }
                        });
                    }
                }
                catch (IllegalStateException ex)
                {
                    Console.WriteLine("IllegalStateException thrown with message: " + ex.Message);
                }
                catch (System.ObjectDisposedException ex)
                {
                    Console.WriteLine("ObjectDisposedException thrown with message: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// First asks the activity to show any pending-purchase alert, then redraws buttons from
        /// stored states. Finally it starts the price refresh, which finishes later and may
        /// overwrite the text of buttons that are not yet purchased.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            ((MainActivity)Activity).ShowPendingPurchasesAlert();

            UpdatePurchaseButtons();

            UpdatePriceForProFeatures();
        }

        /// <summary>
        /// Concatenates the parts with no added separator: base + dateFrom + "/" + dateTo + params.
        /// For example, from "F" and to "T" give base + "F/T" + params, so the base resource must
        /// already end with any separator the address needs.
        /// </summary>
        public Uri GetKinoUrl(string dateFrom, string dateTo) => new Uri(KinoUrl + dateFrom + "/" + dateTo + KinoParams);

        /// <summary>
        /// Persisted across launches; it returns -1 when no selection has ever been saved.
        /// </summary>
        public static int UnluckyNumbersSelection
        {
            get => Preferences.Get("UnluckyNumbersSelection", -1);
            set => Preferences.Set("UnluckyNumbersSelection", value);
        }

        public static string MainHistoryFragmentSearch
        {
            get => Preferences.Get("MainHistoryFragmentSearch",string.Empty);
            set => Preferences.Set("MainHistoryFragmentSearch", value);
        }

        /// <summary>
        /// Backed by the same preference key that DeleteDraws clears.
        /// </summary>
        public static string StoredDatesList
        {
            get => Preferences.Get("StoredDatesList", string.Empty);
            set => Preferences.Set("StoredDatesList", value);
        }

        /// <summary>
        /// Forwards results to Xamarin.Essentials first, so permission requests it started can
        /// complete, and then to the base fragment.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Keeps the chosen position both in memory and in the persisted UnluckyNumbersSelection
        /// preference, so it survives a restart.
        /// </summary>
        void unluckySpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            unluckySpinnerPosition = e.Position;
            UnluckyNumbersSelection = e.Position;
        }

        void ShowResultsSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            ShowResultsSpinnerPosition = e.Position;
        }

        void spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            spinnerPosition = e.Position;
        }

        void spinnerDateTo_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            spinnerDateToPosition = e.Position;
        }

        /// <summary>
        /// All dialog work is posted to the UI thread. Showing creates a new non-cancelable dialog
        /// with the given title and message. Hiding dismisses, disposes and clears the current
        /// dialog only if it is still showing, and does nothing otherwise.
        /// </summary>
        void DisplayLoadingMessage(bool show, string Title = "Saving Data to the Server", string Message = "Please wait...")
        {
            Activity.RunOnUiThread(() =>
            {
                if (show)
                {
                    progressDialog = new ProgressDialog(Activity);
                    progressDialog.SetTitle(Title);
                    progressDialog.SetMessage(Message);
                    progressDialog.SetCancelable(false);
                    progressDialog.Show();
                }
                else
                {
                    if (progressDialog != null && progressDialog.IsShowing)
                    {
                        progressDialog.Dismiss();
                        progressDialog.Dispose();
                        progressDialog = null;
                    }
                }
            });
        }

        /// <summary>
        /// Shows a fixed connectivity error. The intent is built every time, but the "Open WiFi
        /// Settings" button that launches it is only added when wifiButton is true.
        /// </summary>
        void DisplayNoConnectivityMessage(bool wifiButton = false)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(Activity, Resource.Style.AlertDialogCustomTheme);
            Intent intent = new Intent(Android.Provider.Settings.ActionWifiSettings);
            alert.SetTitle("Network error on Loading Lists");
            alert.SetMessage("Connection with the Internet is always required. Please check your connectivity.");
            if (wifiButton)
            {
                alert.SetPositiveButton("Open WiFi Settings", (dialogSender, dialogEvent) =>
                {
                    StartActivity(intent);
                });
            }
            alert.Show();
        }

        /// <summary>
        /// Appends the given message after the fixed server-error text, on a new line.
        /// </summary>
        void DisplayErrorMessage(string message)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(Activity, Resource.Style.AlertDialogCustomTheme);
            alert.SetTitle("Error on Saving Changes");
            alert.SetMessage("The Server is not responding, please try again later or contact the System Administrator.\nError: " + message);
            alert.Show();
        }

        /// <summary>
        /// Updates the text of the current loading dialog, and does nothing when none is showing.
        /// Unlike DisplayLoadingMessage, it does not post to the UI thread, so callers must already
        /// be on it.
        /// </summary>
        void ChangeLoadingMessage(string message)
        {
            if (progressDialog != null && progressDialog.IsShowing)
            {
                progressDialog.SetMessage(message);
            }
        }

        /// <summary>
        /// A null input is ignored. Otherwise the soft keyboard is hidden using that input's window
        /// token.
        /// </summary>
        void HideKeyboard(EditText userInput)
        {
            if (userInput != null)
            {
                var inputMethodManager = (Android.Views.InputMethods.InputMethodManager)Activity.GetSystemService(Android.Content.Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(userInput.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
            }
        }
    }
}
