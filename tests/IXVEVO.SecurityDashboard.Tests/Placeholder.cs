namespace IXVEVO.SecurityDashboard.Tests;
