/*
 * Extracts the MethodInfo from a lambda whose body is a method call, without running the call. The
 * typed overloads accept lambdas with no argument, one argument, or a result, and all of them
 * forward to the LambdaExpression version.
 */
using System;
using System.Reflection;
using System.Linq.Expressions;

namespace Brirario.Utils {
    public static class SymbolUtils {
        public static MethodInfo GetMethodInfo(Expression<Action> expression) {
            return SymbolUtils.GetMethodInfo(expression as LambdaExpression);
        }

        public static MethodInfo GetMethodInfo<T>(Expression<Action<T>> expression) {
            return SymbolUtils.GetMethodInfo(expression as LambdaExpression);
        }

        public static MethodInfo GetMethodInfo<T, TResult>(Expression<Func<T, TResult>> expression) {
            return SymbolUtils.GetMethodInfo(expression as LambdaExpression);
        }

        public static MethodInfo GetMethodInfo(LambdaExpression expression) {
            // Only the outermost call counts, so x => x.A().B() yields B. A boxing conversion to
            // TResult wraps the call, and then this throws.
            MethodCallExpression outermostExpression = expression.Body as MethodCallExpression;

            if (outermostExpression == null) {
                throw new ArgumentException("Invalid Expression. Expression should consist of a Method call only.");
            }

            return outermostExpression.Method;
        }
    }
}
