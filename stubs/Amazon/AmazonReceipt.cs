// Stand-in for the Amazon in-app purchasing plugin's receipt type (AmazonReceipt). Its one caller,
// SaveMeViewController.Buy, takes it as an optional parameter and never reads it, so it holds nothing.
public class AmazonReceipt
{
}
