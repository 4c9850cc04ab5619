/*
 * Holds one ball's sign, number, merge count and angle, and orders balls by angle so that sorting
 * follows their places around the circle; the main constructor also links the ball and its
 * BallControl both ways.
 */
using System;
using UnityEngine;

// этот класс описывает шар
[System.Serializable]
public class Ball : IComparable {

	public bool plus = false; // символ шара: плюс или минус
	public bool ifChecked = false; // нужно ли проверять, реагирует ли
	public int number = 1; // цифра написанная на шаре

	public int sumCount = 0; // количество таких же после суммирования

	/// <summary>
	/// Skipped by serialization, so a restored ball has no controller until one is assigned.
	/// </summary>
	[NonSerialized]
	public BallControl controller; // контроллер шара

	// главный конструктор
	public Ball (int initNumber, int countedTimes, bool isPlus, bool isChecked, float angle, BallControl ballControl) {
		plus = isPlus;
		ifChecked = isChecked;
		currentAngle = angle;
		sumCount = countedTimes;
		number = initNumber;
		controller = ballControl;
		controller.thisBall = this;
	}

	// дополнительный конструктор для шагов назад
	public Ball (int initNumber, int countedTimes, bool isPlus) {
		plus = isPlus;
		sumCount = countedTimes;
		number = initNumber;
	}

	public float currentAngle; // текущий угол наклона для определения места на круге

	// получает сравнительную вызначину для сортировки
	public int CompareTo(object ball) {
	    if (ball == null) return 1;
	    Ball otherBall = ball as Ball;
	    if (otherBall != null)
			return currentAngle.CompareTo( otherBall.currentAngle );
	    else
	      throw new ArgumentException("Object is not a Temperature");
	}
}
