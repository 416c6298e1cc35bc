using System;

namespace Ixdalin.MapView.Api.Models
{
	/// <summary> Represents the result of an operation. </summary>
	public class OperationResult<T>
	{
		/// <summary> Indicates if the operation was successful. </summary>
		public bool IsSuccess => string.IsNullOrEmpty(ErrorMessage);

		/// <summary> The error code in case the operation failed. </summary>
		public int? ErrorCode { get; private set; }

		/// <summary> The error message in case the operation failed. </summary>
		public string ErrorMessage { get; private set; }

		/// <summary> The entity that was produced by the operation. </summary>
		public T Entity { get; private set; }

		/// <summary> Creates an operation result that indicates a successful operation. </summary>
		/// <param name="entity"> The object that was produced by the operation. </param>
		/// <returns> An operation result to be retuned from methods. </returns>
		public static OperationResult<T> SuccessResult(T entity)
		{
			// Entity may be null or default and the result still counts as success, since success
			// depends only on the message.
			return new OperationResult<T> { Entity = entity };
		}

		/// <summary>
		/// Creates an operation result that indicates an unsuccessful operation. The operation has had an issue at result. This issue is expressed by the error codes and lethal error flags.
		/// </summary>
		/// <param name="errorMessage"> The error message in case the operation failed. </param>
		/// <param name="errorCode"> The error code in case of </param>
		/// <returns> The formed response. </returns>
		/// <exception cref="System.ArgumentNullException"> Thrown on invalid inputs. </exception>
		public static OperationResult<T> FailureResult(string errorMessage, int? errorCode = default)
		{
			// A failure must have a message, because IsSuccess tests the message, not ErrorCode; a
			// failure with an empty message would read as success.
			if (string.IsNullOrEmpty(errorMessage)) 
				throw new ArgumentNullException(nameof(errorMessage));

			// ErrorCode is optional, so a failure can carry a null code.
			return new OperationResult<T> { ErrorMessage = errorMessage, ErrorCode = errorCode };
		}
	}
}
