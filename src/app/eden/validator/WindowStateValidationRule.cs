/*
 * Validation rule that rejects a minimized WindowState with an error message and accepts every
 * other state. The value must be a WindowState, otherwise the cast throws.
 */
using System.Windows;
using System.Windows.Controls;
using jp.torlatix.app.eden.ui;


namespace jp.torlatix.app.eden.validator
{
	public class WindowStateValidationRule : ValidationRule
    {
        public override ValidationResult Validate( object value, System.Globalization.CultureInfo cultureInfo)
        {
        	var windowState = (WindowState) value;
        	if (  windowState == WindowState.Minimized)
        	{
        		return new ValidationResult( false, "WindowStateが最小化状態です。");
        	}
        	return new ValidationResult( true, null);
        }	
    }
}
