/*
 * Example menu that lets a user type a product identifier and send it to the Facebook canvas
 * payment dialog, with the SDK's reply passed to the inherited HandleResult.
 */
namespace Facebook.Unity.Example
{
    using UnityEngine;

    internal class Pay : MenuBase
    {
        private string payProduct = string.Empty;

        public Pay()
        {
        }

        protected override void GetGui()
        {
            this.LabelAndTextField("Product: ", ref this.payProduct);

            if (this.Button("Call Pay"))
            {
                this.CallFBPay();
            }

            GUILayout.Space(10);
        }

        private void CallFBPay()
        {            
            // Sends the product with the action "purchaseitem" and a quantity of 1, leaving every
            // other optional parameter null.
            FB.Canvas.Pay(payProduct, "purchaseitem", 1, null, null, null, null, null, this.HandleResult);
        }
    }
}
