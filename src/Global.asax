<%@ Application Inherits="Mvc3Blog.MvcApplication" %>
