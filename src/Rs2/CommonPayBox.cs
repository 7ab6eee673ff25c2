/*
 * Gives one shared entry point for the payment dialog. Init loads the CommonPayBox GUI prefab
 * once, attaches it under this singleton's object and keeps its DialogPayBox. After that, every
 * public method passes its arguments unchanged to that dialog, for free items, single or
 * two-option purchases, costumes and the campfire. Until a dialog has been found, each call
 * silently does nothing and isOpen reads false, so callers need no null check of their own.
 */
using UnityEngine;
using System;

namespace Rs2
{
	public class CommonPayBox : MonoSingleton<CommonPayBox>
	{
		/// <summary>
		/// Set only by loadPrefab; it stays null if the loaded prefab holds no DialogPayBox, and
		/// then every forwarding method below is a no-op.
		/// </summary>
		private DialogPayBox _payBox;
		public bool isOpen { get { return _payBox != null && _payBox.isOpen; } }

		public override void Init()
		{
			loadPrefab();
		}

		public void showManashardMenu()
		{
			if(_payBox != null) _payBox.showManashardMenu();
		}

		public void showMileageMenu(DataCode.Value itemCode, bool isPremium)
		{
			if(_payBox != null) _payBox.showMileageMenu(itemCode, isPremium);
		}

		public void getItemFree(DataCode.Value itemCode, string title, string body, string buttonText, Action<PaymentMessageBoxAction> callback)
		{
			if(_payBox != null) _payBox.getItemFree(itemCode, title, body, buttonText, callback);
		}

		public void getItemFreeSummonSelection(DataCode.Value playerCode, string title, string body, string buttonText, Action<PaymentMessageBoxAction> callback)
		{
			if(_payBox != null) _payBox.getItemFreeSummonSelection(playerCode, title, body, buttonText, callback);
		}

		/// <summary>
		/// Defaults are passed through as they are, so a null notEnoughPaymentCallback, enableIcon
		/// true, amount 0 and an empty info reach the dialog unchanged; the next overload differs
		/// only in taking a PaymentMethod instead of a payment DataCode.Value.
		/// </summary>
		public void purchaseItem(DataCode.Value itemCode, DataCode.Value paymentCode, uint cost, string title, string body, Action<PaymentMessageBoxAction> callback, Action<MessageBoxAction> notEnoughPaymentCallback = null, bool enableIcon = true, int amount = 0, string info = "")
		{
			if(_payBox != null) _payBox.purchaseItem(itemCode, paymentCode, cost, title, body, callback, notEnoughPaymentCallback, enableIcon, amount, info);
		}

		public void purchaseItem(DataCode.Value itemCode, PaymentMethod payment, uint cost, string title, string body, Action<PaymentMessageBoxAction> callback, Action<MessageBoxAction> notEnoughPaymentCallback = null, bool enableIcon = true, int amount = 0, string info = "")
		{
			if(_payBox != null) _payBox.purchaseItem(itemCode, payment, cost, title, body, callback, notEnoughPaymentCallback, enableIcon, amount, info);
		}

		public void purchaseCostume(CostumeItem costume, PaymentMethod payment, uint cost, string title, string body, Action<PaymentMessageBoxAction> callback, string realMoneyCost = "", Action<MessageBoxAction> notEnoughPaymentCallback = null)
		{
			if(_payBox != null) _payBox.purchaseCostume(costume, payment, cost, title, body, callback, realMoneyCost, notEnoughPaymentCallback);
		}

		public void purchaseTextOnly(PaymentMethod payment, uint cost, string title, string body, Action<PaymentMessageBoxAction> callback, Action<MessageBoxAction> notEnoughPaymentCallback = null)
		{
			if(_payBox != null) _payBox.purchaseTextOnly(payment, cost, title, body, callback, notEnoughPaymentCallback);
		}

		/// <summary>
		/// Both payment and cost pairs are forwarded in the order given, so payment1 stays paired
		/// with cost1 and payment2 with cost2.
		/// </summary>
		public void multiplePurchaseTextOnly(PaymentMethod payment1, uint cost1, PaymentMethod payment2, uint cost2, string title, string body, Action<PaymentMessageBoxAction> callback, Action<MessageBoxAction> notEnoughPaymentCallback = null, string info = "")
		{
			if(_payBox != null) _payBox.multiplePurchaseTextOnly(payment1, cost1, payment2, cost2, title, body, callback, notEnoughPaymentCallback, info);
		}

		public void multiplePurchaseItem(DataCode.Value itemCode, PaymentMethod payment1, uint cost1, PaymentMethod payment2, uint cost2, string title, string body, Action<PaymentMessageBoxAction> callback, Action<MessageBoxAction> notEnoughPaymentCallback = null)
		{
			if(_payBox != null) _payBox.multiplePurchaseItem(itemCode, payment1, cost1, payment2, cost2, title, body, callback, notEnoughPaymentCallback);
		}

		public void purchaseCampfire(Action<PaymentMessageBoxAction> callback, Action<MessageBoxAction> notEnoughPaymentCallback = null)
		{
			if(_payBox != null) _payBox.purchaseCampfire(callback, notEnoughPaymentCallback);
		}
		
		public void hide()
		{
			if(_payBox != null) _payBox.hide();
		}

		public void back()
		{
			// Back goes to the dialog's gevExitClicked handler rather than to hide(), so any exit
			// handling in the dialog runs as well.
			if(_payBox != null) _payBox.gevExitClicked();
		}

		private void loadPrefab()
		{
			// Keeps a repeated Init from loading and attaching a second copy of the prefab once a
			// dialog has been found.
			if(_payBox != null)
				return;

			GameObject hit;
			hit = MonoSingleton<ResourceManager>.instance.loadGui("CommonPayBox");

			// Parenting under the singleton ties the dialog to this object; Unity keeps the world
			// position when the parent is set, so the local position is reset on the next step to
			// place it at the parent's origin.
			hit.transform.parent = this.gameObject.transform;

			hit.transform.localPosition = Vector.zero3;

			// GetComponentInChildren also checks hit itself and returns null when no DialogPayBox
			// exists, which leaves the wrapper inert.
			_payBox = hit.GetComponentInChildren<DialogPayBox>();
		}
	}
}
