// Stand-in for the ReactiveUI.Validation package: only the members this program calls.
using System.Linq.Expressions;
using System.Reactive.Linq;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Contexts;

namespace ReactiveUI.Validation.Abstractions
{
    public interface IValidatableViewModel
    {
        ValidationContext ValidationContext { get; }
    }
}

namespace ReactiveUI.Validation.Contexts
{
    /// <summary>Holds the latest state of each rule; IsValid and Text follow them as they change.</summary>
    public class ValidationContext : ReactiveObject
    {
        private readonly List<(bool IsValid, string Message)> _states = new();

        public bool IsValid => _states.All(s => s.IsValid);

        public string Text => string.Join(Environment.NewLine, _states.Where(s => !s.IsValid && !string.IsNullOrEmpty(s.Message)).Select(s => s.Message));

        public IDisposable Add(IObservable<(bool IsValid, string Message)> rule)
        {
            int index = _states.Count;
            _states.Add((true, ""));
            return rule.Subscribe(state =>
            {
                _states[index] = state;
                this.RaisePropertyChanged(nameof(IsValid));
                this.RaisePropertyChanged(nameof(Text));
            });
        }
    }
}

namespace ReactiveUI.Validation.Helpers
{
    public abstract class ReactiveValidationObject : ReactiveObject, IValidatableViewModel
    {
        public ValidationContext ValidationContext { get; } = new();
    }
}

namespace ReactiveUI.Validation.Extensions
{
    public static class ValidatableViewModelExtensions
    {
        /// <summary>
        /// Checks the property on every change; the message is asked for only while the check fails.
        /// </summary>
        public static IDisposable ValidationRule<TViewModel, TProperty>(this TViewModel viewModel,
            Expression<Func<TViewModel, TProperty>> viewModelProperty, Func<TProperty, bool> isPropertyValid,
            Func<TProperty, string> message)
            where TViewModel : IReactiveObject, IValidatableViewModel =>
            viewModel.ValidationContext.Add(viewModel.WhenAnyValue(viewModelProperty)
                .Select(value => isPropertyValid(value) ? (true, "") : (false, message(value))));
    }
}
