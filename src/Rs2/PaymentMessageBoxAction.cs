/*
 * Purchase dialog choices: confirm, use payment type 1, use payment type 2, or exit.
 */
namespace Rs2
{
	public enum PaymentMessageBoxAction
	{
		PurchaseOk,
		UsePaymentType1,
		UsePaymentType2,
		Exit
	}
}
