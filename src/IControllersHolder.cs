/*
 * Contract for anything that can hand out its list of CarController objects.
 */
using System.Collections.Generic;

public interface IControllersHolder
{
    List<CarController> Controllers();
}
